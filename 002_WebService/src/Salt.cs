/*
 * Returns a new GUID in its 36-character hyphenated form.
 */
using System;

namespace WebService
{
    public class Salt
    {
        public static string Generate()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
