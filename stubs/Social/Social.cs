// Stand-in for the game's Twitter and Facebook sign-in and posting services (a social-network
// client library and its remote accounts), which cannot be had here. The signed-in user is the game's
// active profile, a friend is known by name alone, posts go nowhere, and disconnecting has nothing to undo.
using System.Collections.Generic;

namespace Cricket.Main
{
    public static class Social
    {
        /// <summary>The signed-in user: the active profile.</summary>
        public static user GetUser()
        {
            var profile = Cricket.Main.GameObject.ProfileManager.Instance.ActiveProfile;
            return new user(0, profile == null ? "" : profile.Name, "", "");
        }

        /// <summary>The signed-in user's friends, keyed by id: none.</summary>
        public static SortedDictionary<long, user> GetFriends()
        {
            return new SortedDictionary<long, user>();
        }

        /// <summary>The friend with the given first and last name.</summary>
        public static user GetFriend(string first, string last)
        {
            return new user((first + " " + last).GetHashCode(), first, last, "");
        }

        public static void PostTweet(string message)
        {
        }

        public static void PostWall(string message)
        {
        }

        public static void PostWall(string message, List<long> to)
        {
        }

        public static void DisconnectTwitter()
        {
        }

        public static void DisconnectFacebook()
        {
        }
    }
}
