/*
 * Holds the battle HUD's BattleItem list and, outside the tutorial, calls AssignCustomizeOptions
 * on each item in Start.
 */
using System.Collections.Generic;
using CaltaTix.Legion;
using UnityEngine;

namespace Legion.CustomizationUI
{
    public class UIModel : MonoBehaviour
    {
        [HideInInspector]
        public List<BattleItem> Items;

        private void Start()
        {
            if (Utilities.IsTutorial())
            {
                return;
            }

            foreach (BattleItem item in Items)
            {
                item.AssignCustomizeOptions();
            }
        }
    }
}
