// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform): a sign-in service with no user
// signed in, so an achievement increment does nothing and answers failure in its callback.
using System;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Instance { get { return instance; } }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }
    }
}
