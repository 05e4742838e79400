/*
 * Exercises the web service's data layer against a throwaway SQLite file built from the site's
 * schema.sql. One case drives DataContext directly; the others build a Service without running its
 * constructor, give it a context by reflection, and call its web methods in-process. TestPaths
 * finds the solution root that all site paths are built from.
 */
using System;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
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
                // Each case uses its own new database file, deleted in finally, so cases do not
                // share rows.
                var context = new DataContext(file);
                context.ExecuteNonQuery(File.ReadAllText(Path.Combine(TestPaths.Root, "002_WebService/site/App_Data/schema.sql")));
                string salt = Salt.Generate();
                Assert.Equal(1, context.ExecuteNonQuery("insert into profiles(name, status, password, salt) values(@n, 1, @p, @s)",
                    new SQLiteParameter("@n", "ann"), new SQLiteParameter("@p", MD5.GenerateText("pw", salt)), new SQLiteParameter("@s", salt)));
                string stored = context.ExecuteScalar("select password from profiles where name=@n", new SQLiteParameter("@n", "ann"));
                Assert.Equal(MD5.GenerateText("pw", salt), stored);
                // The same password hashed with a freshly generated salt must differ from the
                // stored hash.
                Assert.NotEqual(MD5.GenerateText("pw", Salt.Generate()), stored);
                Assert.Equal(1, context.ExecuteQuery("select * from profiles").Rows.Count);
                // A statement against a missing table reports -1 instead of throwing.
                Assert.Equal(-1, context.ExecuteNonQuery("insert into nowhere values(1)"));
            }
            finally { File.Delete(file); }
        }

        // The service's field initializer needs a hosted HttpContext, so the case sets its DataContext itself.
        static WebService.Service ServiceOn(string file)
        {
            var context = new DataContext(file);
            context.ExecuteNonQuery(File.ReadAllText(Path.Combine(TestPaths.Root, "002_WebService/site/App_Data/schema.sql")));
            // The service calls in these cases name the profile ann, so the row is created here.
            context.ExecuteNonQuery("insert into profiles(name, status) values('ann', 0)");
            // GetUninitializedObject allocates the service without running any constructor or
            // field initializer; the private context field is then set by reflection.
            var service = (WebService.Service)FormatterServices.GetUninitializedObject(typeof(WebService.Service));
            typeof(WebService.Service).GetField("context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service, context);
            return service;
        }

        [Fact]
        public void EffortWithFractionsIsStoredOnAServerWithCommaDecimals()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                var service = ServiceOn(file);
                // de-DE writes 80.5 as "80,5", so the post and the read back must still work when
                // numbers are formatted under the current culture; the old culture is restored in
                // finally.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.True(service.PostEffort("ann", "Player One", 80.5f, 60, "80 (60)", 0, 0.5f, 1, "North", "South"));
                Assert.Single(service.GetEfforts(1, 0, 0, 10));
            }
            finally { CultureInfo.CurrentCulture = culture; File.Delete(file); }
        }

        [Fact]
        public void LatestCareerIsTheLastOneUpdated()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            try
            {
                var service = ServiceOn(file);
                Assert.True(service.UpdateCareer("ann", "Player One", "career 1", 0));
                Assert.True(service.UpdateCareer("ann", "Player One", "career 2", 0));
                // After two updates only the most recent career text is returned.
                Assert.Equal(new[] { "career 2" }, service.GetLatestCareer("ann", "Player One", 0));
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
