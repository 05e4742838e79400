/*
 * Appends salt to text, hashes the UTF-8 bytes into a 16-byte MD5 digest, and GenerateText renders
 * that digest as a 24-character Base64 string.
 */
using System.Text;
using System.Security.Cryptography;

namespace WebService
{
	public class MD5
    {
        public static byte[] ComputeHash(string text, string salt)
        {
            byte[] inputBytes = Encoding.UTF8.GetBytes(text + salt);

            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            return md5.ComputeHash(inputBytes);
        }

        public static string GenerateText(string text, string salt)
        {
            return System.Convert.ToBase64String(MD5.ComputeHash(text, salt));
        }
    }
}
