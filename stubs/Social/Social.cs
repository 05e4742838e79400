// Stand-in for the game's Twitter and Facebook sign-in and posting services (a social-network
// client library and its remote accounts), which cannot be had here. It signs nobody in: there is
// no current user and no friends, posts go nowhere, and disconnecting has nothing to undo.
using System.Collections.Generic;

namespace Cricket.Main
{
    public static class Social
    {
        /// <summary>The signed-in user: none, so null.</summary>
        public static user GetUser()
        {
            return null;
        }

        /// <summary>The signed-in user's friends, keyed by id: none.</summary>
        public static SortedDictionary<long, user> GetFriends()
        {
            return new SortedDictionary<long, user>();
        }

        /// <summary>The friend with the given first and last name: none, so null.</summary>
        public static user GetFriend(string first, string last)
        {
            return null;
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
