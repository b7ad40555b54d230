// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (ILocalUser, IAchievement): a sign-in
// service with no user signed in. Progress reports and achievement loads answer with failure / none.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
    }

    class SignedOutUser : ILocalUser
    {
        public bool authenticated { get { return false; } }
        public string userName { get { return ""; } }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly ILocalUser user = new SignedOutUser();

        public static ILocalUser localUser { get { return user; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            // no user is signed in: nothing is reported
            if (callback != null)
                callback(false);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            if (callback != null)
                callback(new IAchievement[0]);
        }
    }
}
