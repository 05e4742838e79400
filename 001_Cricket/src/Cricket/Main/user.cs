/*
 * Plain data holder for a user record, with a numeric id and first and last name fields, set
 * directly or through the constructor.
 */
namespace Cricket.Main
{
    public class user
    {
        public user()
        {
        }
        public user(long _id, string _first, string _last, string _email)
        {
            this.id = _id;
            this.first_name = _first;
            this.last_name = _last;
        }
        public long id;
        public string first_name;
        public string last_name;
    }
}
