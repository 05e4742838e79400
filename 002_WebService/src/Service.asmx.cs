/*
 * ASMX web methods over a SQLite file whose location is the "url" app setting, mapped to a server
 * path. A profile row is created by name with status 0. RegisterProfile later fills in email, salt
 * and salted hash and sets status 1, and the password checks rebuild the hash from the stored
 * salt. Score and effort rows point to profiles by id, so the posting methods look the id up by
 * name first. The efforts table also stores career snapshots (value2 = -999, mode = -2 - level)
 * and one achievements row per profile (type 2). List methods return raw row arrays, paged with
 * SQLite's "limit offset, count".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Configuration;
using System.Globalization;

namespace WebService
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Service : System.Web.Services.WebService
    {
        /// <summary>
        /// Built when a Service instance is created, from HttpContext.Current, so it needs a live
        /// HTTP request to exist.
        /// </summary>
        private DataContext context = new DataContext(System.Web.HttpContext.Current.Server.MapPath(ConfigurationManager.AppSettings["url"]));
        
        [WebMethod]
        public bool IsProfileAvailable(string name)
        {
            string result = context.ExecuteScalar("select count(*) from profiles where name=@name", new SQLiteParameter("@name", name));
            // True when no row has this name; null from the scalar counts as no row. This is the
            // exact opposite of DoesProfileExist.
            return result == null || int.Parse(result) == 0;
        }

        [WebMethod]
        public bool DoesProfileExist(string name)
        {
            string result = context.ExecuteScalar("select count(*) from profiles where name=@name", new SQLiteParameter("@name", name));
            return result != null && int.Parse(result) > 0;
        }

        [WebMethod]
        public bool ValidateProfilePassword(string name, string password)
        {
            string salt = context.ExecuteScalar("select salt from profiles where name=@name", new SQLiteParameter("@name", name));
            // A name with no row gives null and returns false before any hashing.
            if (salt == null)
                return false;
            // The same call RegisterProfile used to store the hash, so equal inputs give equal
            // text that the query can compare.
            string hashedPassword = MD5.GenerateText(password, salt);
            string result = context.ExecuteScalar("select count(*) from profiles where name=@name and password=@password", new SQLiteParameter("@name", name), new SQLiteParameter("@password", hashedPassword));
            // Exactly one matching row is needed for success.
            return result != null && int.Parse(result) == 1;
        }

        [WebMethod]
        public bool CreateProfile(string name)
        {
            // Status 0 marks a name that has been claimed but not registered; no password or salt
            // is set yet.
            return context.ExecuteNonQuery("insert into profiles(name, status) values(@name, 0)", new SQLiteParameter("@name", name)) == 1;
        }

        [WebMethod]
        public bool RegisterProfile(string name, string email, string password)
        {
            // Each registration gets a new salt, which is stored next to the hash.
            string salt = Salt.Generate();
            string hashedPassword = MD5.GenerateText(password, salt);
            // "status=0" means only a claimed, unregistered profile can be registered. A second
            // call matches no row, and false is returned.
            return context.ExecuteNonQuery("update profiles set status=1, email=@email, password=@password, salt=@salt where name=@name and status=0",
                new SQLiteParameter("@email", email), new SQLiteParameter("@password", hashedPassword), new SQLiteParameter("@salt", salt), new SQLiteParameter("@name", name)) == 1;
        }

        [WebMethod]
        public bool DeregisterProfile(string name, string password)
        {
            string salt = context.ExecuteScalar("select salt from profiles where name=@name", new SQLiteParameter("@name", name));
            string hashedPassword = MD5.GenerateText(password, salt);
            // Both name and hash must match, so a wrong password deletes nothing and returns
            // false.
            return context.ExecuteNonQuery("delete from profiles where name=@name and password=@password", new SQLiteParameter("@name", name), new SQLiteParameter("@password", hashedPassword)) == 1;
        }

        [WebMethod]
        public bool PostMatchScore(string name, int runs, int wickets, int mode, string battingTeam, string bowlingTeam, float battingStrength, float bowlingStrength, int difficulty)
        {
            // If the name has no profile, the lookup yields no id and int.Parse throws, so the
            // call fails instead of returning false.
            int profile = int.Parse(context.ExecuteScalar("select id from profiles where name=@name", new SQLiteParameter("@name", name)));
            // Floats are written with the invariant culture so the decimal separator in the SQL
            // text is always '.', whatever the server's locale. The team names go in as
            // parameters.
            return context.ExecuteNonQuery("insert into matchScores(profile, runs, wickets, mode, bat, bowl, batStrength, bowlStrength, level) values(" + profile + ", " + runs + ", " + wickets + ", " + mode + ", @bat, @bowl, " + battingStrength.ToString(CultureInfo.InvariantCulture) + ", " + bowlingStrength.ToString(CultureInfo.InvariantCulture) + ", " + difficulty + ")",
                new SQLiteParameter("@bat", battingTeam), new SQLiteParameter("@bowl", bowlingTeam)) == 1;
        }

        [WebMethod]
        public List<object[]> GetMatchScores(int mode, int page, int pageSize)
        {
            // A zero-based page turned into a row offset. For example, page 2 with pageSize 10
            // gives "limit 20, 10", which returns rows 21 to 30.
            int count = page * pageSize;
            // "name, *" puts the profile name first in each returned array, followed by every
            // column of both joined tables.
            DataTable table = context.ExecuteQuery("select name, * from matchScores m join profiles p on m.profile = p.id where mode = " + mode + " order by runs desc limit " + count + ", " + pageSize);
            List<object[]> scores = new List<object[]>();
            foreach (DataRow row in table.Rows)
                scores.Add(row.ItemArray);
            return scores;
        }

        [WebMethod]
        public List<object[]> GetRankedMatchScores(int mode, int page, int pageSize)
        {
            int count = page * pageSize;
            // The rank is (runs / batStrength) * bowlStrength. For example, 200 runs, batStrength
            // 0.8 and bowlStrength 1.2 give 250 * 1.2 = 300.
            DataTable table = context.ExecuteQuery("select name, *, (runs/batStrength*bowlStrength) as _rank from matchScores m join profiles p on m.profile = p.id where mode = " + mode + " order by _rank desc limit " + count + ", " + pageSize);
            List<object[]> scores = new List<object[]>();
            foreach (DataRow row in table.Rows)
                scores.Add(row.ItemArray);
            return scores;
        }

        [WebMethod]
        public bool PostEffort(string name, string player, float value1, float value2, string description, int type, float strength, int mode, string team1, string team2)
        {
            int profile = int.Parse(context.ExecuteScalar("select id from profiles where name=@name", new SQLiteParameter("@name", name)));
            return context.ExecuteNonQuery("insert into efforts(value1, value2, profile, player, type, description, strength, mode, team1, team2) values(" + value1.ToString(CultureInfo.InvariantCulture) + ", " + value2.ToString(CultureInfo.InvariantCulture) + ", " + profile + ", @player, " + type + ", @description, " + strength.ToString(CultureInfo.InvariantCulture) + ", " + mode + ", @team1, @team2)",
                new SQLiteParameter("@player", player), new SQLiteParameter("@description", description), new SQLiteParameter("@team1", team1), new SQLiteParameter("@team2", team2)) == 1;
        }

        [WebMethod]
        public List<object[]> GetEfforts(int mode, int type, int page, int pageSize)
        {
            int count = page * pageSize;
            // value1 orders the rows; ties are broken by the smaller value2.
            DataTable table = context.ExecuteQuery("select name, * from efforts e join profiles p on e.profile = p.id where type = " + type + " and mode = " + mode + " order by value1 desc, value2 asc limit " + count + ", " + pageSize);
            List<object[]> efforts = new List<object[]>();
            foreach (DataRow row in table.Rows)
                efforts.Add(row.ItemArray);
            return efforts;
        }

        [WebMethod]
        public List<object[]> GetRankedEfforts(int mode, int type, int page, int pageSize)
        {
            int count = page * pageSize;
            // Same as GetEfforts, except rows are ordered by value1 scaled by the stored strength.
            DataTable table = context.ExecuteQuery("select name, *, (value1 * strength) as _rank from efforts e join profiles p on e.profile = p.id where type = " + type + " and mode = " + mode + " order by _rank desc, value2 asc limit " + count + ", " + pageSize);
            List<object[]> efforts = new List<object[]>();
            foreach (DataRow row in table.Rows)
                efforts.Add(row.ItemArray);
            return efforts;
        }

        [WebMethod]
        public List<string> GetProfiles()
        {
            // Returns the distinct profile ids held in efforts, as text, not profile names.
            DataTable table = context.ExecuteQuery("select distinct profile from efforts");
            List<string> players = new List<string>();
            foreach (DataRow row in table.Rows)
                players.Add(row["profile"].ToString());
            return players;
        }

        [WebMethod]
        public List<string> GetPlayers(string profile)
        {
            // Compared with efforts.profile, which holds ids, so the caller passes an id. One
            // entry is returned per efforts row, so a player can appear more than once.
            DataTable table = context.ExecuteQuery("select player from efforts where profile = @profile", new SQLiteParameter("@profile", profile));
            List<string> players = new List<string>();
            foreach (DataRow row in table.Rows)
                players.Add(row["player"].ToString());
            return players;
        }

        [WebMethod]
        public List<object[]> GetAllLatestCareer()
        {
            // value2 = -999 marks a career row, and value1 = 1 marks the latest one, the only row
            // UpdateCareer leaves flagged.
            DataTable table = context.ExecuteQuery("select profile, player, description from efforts where value2 = -999 and value1=1");
            List<object[]> players = new List<object[]>();
            foreach (DataRow row in table.Rows)
                players.Add(row.ItemArray);
            return players;
        }

        [WebMethod]
        public List<string> GetAllCareer(string profile, string player, int level)
        {
            int id = int.Parse(context.ExecuteScalar("select id from profiles where name=@name", new SQLiteParameter("@name", profile)));
            // The level is stored in mode as -2 - level: level 0 is mode -2 and level 1 is mode
            // -3. This keeps each level's snapshots apart.
            DataTable table = context.ExecuteQuery("select description from efforts where profile = " + id + " and player=@player and value2 = -999 and mode=" + (-2 - level), new SQLiteParameter("@player", player));
            List<string> career = new List<string>();
            foreach (DataRow row in table.Rows)
                career.Add(row["description"].ToString());
            return career;
        }

        [WebMethod]
        public List<string> GetLatestCareer(string profile, string player, int level)
        {
            int id = int.Parse(context.ExecuteScalar("select id from profiles where name=@name", new SQLiteParameter("@name", profile)));
            DataTable table = context.ExecuteQuery("select description from efforts where profile = " + id + " and player=@player and value2=-999 and value1=1 and mode=" + (-2 - level), new SQLiteParameter("@player", player));
            List<string> career = new List<string>();
            foreach (DataRow row in table.Rows)
                career.Add(row["description"].ToString());
            return career;
        }

        [WebMethod]
        public bool UpdateCareer(string profile, string player, string data, int level)
        {
            int id = int.Parse(context.ExecuteScalar("select id from profiles where name=@name", new SQLiteParameter("@name", profile)));
            // Clears the latest flag on every career row for this player, whatever the level,
            // because the update has no mode condition.
            context.ExecuteNonQuery("update efforts set value1 = 0 where profile=" + id + " and player=@player and value2 = -999", new SQLiteParameter("@player", player));
            // Older snapshots are kept; only the new row carries value1 = 1.
            return context.ExecuteNonQuery("insert into efforts(profile, player, description, value1, value2, mode) values(" + id + ", @player, @data, 1, -999, " + (-2 - level) + ")",
                new SQLiteParameter("@player", player), new SQLiteParameter("@data", data)) == 1;
        }

        [WebMethod]
        public List<object[]> GetAchievements()
        {
            // All type 2 rows, highest score first, each led by the profile name.
            DataTable table = context.ExecuteQuery("select name, * from efforts e join profiles p on e.profile = p.id where type=2 order by value1 desc");
            List<object[]> achievements = new List<object[]>();
            foreach (DataRow row in table.Rows)
                achievements.Add(row.ItemArray);
            return achievements;
        }

        [WebMethod]
        public bool UpdateAchievements(string name, int score, string achievements)
        {
            int profile = int.Parse(context.ExecuteScalar("select id from profiles where name=@name", new SQLiteParameter("@name", name)));
            string previousAchievements = context.ExecuteScalar("select description from efforts where profile = " + profile + " and player = \"achievement\"");
            string[] previousAchArray = String.IsNullOrEmpty(previousAchievements) ? null : previousAchievements.Split(',');
            string countString = context.ExecuteScalar("select count(*) from efforts where type = 2 and profile = " + profile);
            // Splitting and rejoining the new list gives the same comma-separated text, which is
            // the start of the merge.
            string[] achArray = achievements.Split(',');
            string achString = achArray[0] ?? "";
            for (int i = 1; i < achArray.Length; ++i)
                achString += "," + achArray[i];
            // Earlier achievements missing from the new list are appended, so none are lost. For
            // example, previous "a,b" and new "b,c" give "b,c,a".
            if (previousAchArray != null)
            {
                for (int i = 0; i < previousAchArray.Length; ++i)
                {
                    bool isFound = false;
                    for (int j = 0; j < achArray.Length; ++j)
                    {
                        if (previousAchArray[i] == achArray[j])
                        {
                            isFound = true;
                            break;
                        }
                    }
                    if (!isFound)
                        achString += "," + previousAchArray[i];
                }
            }
            
            // The first post inserts the type 2 row. Later posts update it, overwriting value1
            // with the new score rather than adding to it.
            if (countString == null || int.Parse(countString) == 0)
                return context.ExecuteNonQuery("insert into efforts(value1, value2, profile, player, type, description, strength) values(" + score + ", " + 0 + ", " + profile + ", \"achievement\", " + 2 + ", @description, " + 0 + ")", new SQLiteParameter("@description", achString)) == 1;
            return context.ExecuteNonQuery("update efforts set value1=" + score + ", description=@description where type = 2 and profile = " + profile, new SQLiteParameter("@description", achString)) == 1;
        }
    }
}
