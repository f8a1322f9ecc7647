/*
 * The final tutorial stage. It fires its completion event at start and builds a list of weapons to
 * show as rewards. It then walks the player through a chain of message boxes: congratulations,
 * soft money, hard money, then each reward item, and finally loads the MainMenu scene. Each box's
 * close callback schedules the next step by method name after 0.1 seconds, so renaming those
 * methods breaks the chain.
 */
using System.Collections.Generic;
using I2.Loc;

namespace CaltaTix.Legion.Tutorial
{
    using System;
    using CaltaTix.Legion.Dom;
    using UnityEngine.Events;
    using UnityEngine;

    public class FinalScreen : TutorialStageBase
    {
        private MainMenuUiMessageBox _messageBox;

        /// <summary>
        /// Position in _rewardItems of the next item to show. It increases after each shown item.
        /// </summary>
        private int _currentRewardIndex;

        private readonly List<IItem> _rewardItems = new List<IItem>(); 

        private void Start()
        {
            _messageBox = FindObjectOfType<MainMenuUiMessageBox>();

            OnStageCompleted.Invoke();

            var weaponSkin = CoreModel.PlayerBattleState.CurrentKit.GetItems();
            foreach (var wp in CoreModel.Profile.Weapons.Values)
            {
                var item = new ItemWeapon(CoreModel.StaticGameData.GetWeapon(wp.Id), CoreModel, ViewSettings);
                // Skips weapons that are in the current kit, weapons that are not default, and
                // melee weapons. Only default, non-melee weapons outside the kit are listed.
                if (weaponSkin.Contains(item.GetId()) || !item.IsDefault() || item.GetSlot() == WeaponSlot.Melee)
                {
                    continue;
                }
                _rewardItems.Add(item);
            }
            ShowCongratulationsMessage();
        }

        private void ShowCongratulationsMessage()
        {
            _messageBox.ShowMessageBox(ScriptLocalization.Get("Congratulations"), ScriptLocalization.Get("TutorialComplete"), MainMenuUiMessageBoxType.Message, () =>
            {
                Invoke("ShowSoftMoneyReward", 0.1f);
            });
        }

        private void ShowSoftMoneyReward()
        {
            // A zero balance skips its box but still moves to the next step, so the chain never
            // stops on an empty currency.
            if (CoreModel.Profile.SoftMoney == 0)
            {
                Invoke("ShowGoldMoneyReward", 0.1f);
                return;
            }
            _messageBox.ShowMessageReward(ScriptLocalization.Get("Congratulations"), ScriptLocalization.Get("YouGotReward") + ": ", CoreModel.Profile.SoftMoney, ShopCurrency.Soft, () =>
            {
                Invoke("ShowGoldMoneyReward", 0.1f);
            });
        }

        private void ShowGoldMoneyReward()
        {
            if (CoreModel.Profile.HardMoney == 0)
            {
                Invoke("ShowNextReward", 0.1f);
                return;
            }
            _messageBox.ShowMessageReward(ScriptLocalization.Get("Congratulations"), ScriptLocalization.Get("YouGotReward") + ": ", CoreModel.Profile.HardMoney, ShopCurrency.Hard, () =>
            {
                Invoke("ShowNextReward", 0.1f);
            });
        }

        private void ShowNextReward()
        {
            // Example with two items: index 0 and index 1 are shown, and the call at index 2 loads
            // MainMenu. With no items, MainMenu loads right after the currency boxes.
            if (_currentRewardIndex >= _rewardItems.Count || _rewardItems.Count == 0)
            {
                Application.LoadLevel("MainMenu");
                return;
            }

            _messageBox.ShowMessageReward(ScriptLocalization.Get("Congratulations"), ScriptLocalization.Get("YouGotReward") + ": ", _rewardItems[_currentRewardIndex], () =>
            {
                Invoke("ShowNextReward", 0.1f);
            });
            // Increments after the box is opened; the close callback runs later and reads the new
            // index.
            _currentRewardIndex++;
        }
    }
}
