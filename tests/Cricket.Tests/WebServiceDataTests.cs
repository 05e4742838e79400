using System;
using System.Data.SQLite;
using System.IO;
using WebService;
using Xunit;

namespace Cricket.Tests
{
    public class WebServiceDataTests
    {
        [Fact]
        public void DataContextStoresAndReadsAProfileWithItsSaltedPassword()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            try
            {
                var context = new DataContext(file);
                context.ExecuteNonQuery(File.ReadAllText(Path.Combine(TestPaths.Root, "002_WebService/site/App_Data/schema.sql")));
                string salt = Salt.Generate();
                Assert.Equal(1, context.ExecuteNonQuery("insert into profiles(name, status, password, salt) values(@n, 1, @p, @s)",
                    new SQLiteParameter("@n", "ann"), new SQLiteParameter("@p", MD5.GenerateText("pw", salt)), new SQLiteParameter("@s", salt)));
                string stored = context.ExecuteScalar("select password from profiles where name=@n", new SQLiteParameter("@n", "ann"));
                Assert.Equal(MD5.GenerateText("pw", salt), stored);
                Assert.NotEqual(MD5.GenerateText("pw", Salt.Generate()), stored);
                Assert.Equal(1, context.ExecuteQuery("select * from profiles").Rows.Count);
                Assert.Equal(-1, context.ExecuteNonQuery("insert into nowhere values(1)"));
            }
            finally { File.Delete(file); }
        }
    }

    static class TestPaths
    {
        public static string Root
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "Cricket.sln"))) dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }
    }
}
