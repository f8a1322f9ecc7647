// Stand-in for Google Play Games: GooglePlayGames.OurUtils.PlayGamesHelperObject; every answer here already comes on the game thread, so an action runs at once.
using System;

namespace GooglePlayGames.OurUtils
{
    public class PlayGamesHelperObject
    {
        public static void RunOnGameThread(Action action)
        {
            if (action != null)
            {
                action();
            }
        }
    }
}
