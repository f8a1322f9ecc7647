using UnityEngine;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>The battle's score table, round status, kill log, death screen and observer.</summary>
        static partial void BuildBattleScoreAndObserver();
    }
}
