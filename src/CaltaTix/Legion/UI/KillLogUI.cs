/*
 * Builds the in-match feed of kills, joins, leaves and team chat by cloning one of two hidden
 * template rows for each event. Start hides both templates and subscribes to the tournament and
 * chat events, and OnDestroy removes the same four handlers. Each new row is parented here and
 * moved to first sibling, so the newest entry sits at the top. Kill rows then remove themselves
 * through KillLogElementUI.
 */
using CaltaTix.Legion.Quark;
using UnityEngine;

namespace CaltaTix.Legion.UI
{
    public class KillLogUI : LegionBehaviour
    {
        public GameObject defaultListElement;
        public GameObject defaultTextListElement;

        /// <summary>
        /// When false, incoming team chat is ignored, while kills, joins and leaves still appear.
        /// </summary>
        public bool ShowChatMessages = true;

        void Start()
        {
            defaultListElement.gameObject.SetActive(false);
            defaultTextListElement.gameObject.SetActive(false);
            CoreModel.QuarkTournament.OnKill += LogKill;
            CoreModel.QuarkTournament.OnPlayerJoined += OnPlayerJoined;
            CoreModel.QuarkTournament.OnPlayerLeft += OnPlayerLeft;
            CoreModel.Quark.OnChatMessageReceive += OnChatMessageReceive;
        }

        private void OnChatMessageReceive(ChatMessage chatMessage) {
            if ( !ShowChatMessages ) {
                return;
            }

            // Only BattleTeamChat messages reach the feed; every other channel is dropped.
            if(chatMessage.Channel != ChatChannel.BattleTeamChat) {
                return;
            }
            var color = "<color=grey>";
            if ( CoreModel.QuarkTournament.RequireTeams ) {
                // Sender colour is grey outside team modes; in team modes it is blue for an ally
                // of the local player and dark red otherwise.
                color = CoreModel.LocalQuarkPlayer.IsAlly(chatMessage.GetPlayer(CoreModel.QuarkTournament)) ? "<color=#0095FFFF>" : "<color=#A50000FF>";
            }

            var channelText = " команде";
            ShowText("<b>" + color + chatMessage.Username + " (" +chatMessage.UserId+")"+channelText+":</color></b> " + chatMessage.GetSafeMessage());
        }

        private void OnDestroy() {
            CoreModel.QuarkTournament.OnKill -= LogKill;
            CoreModel.QuarkTournament.OnPlayerJoined -= OnPlayerJoined;
            CoreModel.QuarkTournament.OnPlayerLeft -= OnPlayerLeft;
            CoreModel.Quark.OnChatMessageReceive -= OnChatMessageReceive;
        }

        private void OnPlayerJoined(QuarkRoomPlayer quarkRoomPlayer) {
            ShowText(I2.Loc.ScriptLocalization.Get("PLAYERS") + " <color=#00bfff>" + quarkRoomPlayer.NameWithClan + "</color> " + I2.Loc.ScriptLocalization.Get("has joined"));
        }

        private void OnPlayerLeft(QuarkRoomPlayer quarkRoomPlayer) {
            ShowText(I2.Loc.ScriptLocalization.Get("PLAYERS") + " <color=#00bfff>" + quarkRoomPlayer.NameWithClan + "</color> " + I2.Loc.ScriptLocalization.Get("has left"));
        }

        private void LogKill(QuarkRoomPlayer killer, QuarkRoomPlayer victim, int weaponId, int killEvent) {
            var element = Instantiate(defaultListElement);
            element.transform.SetParent(transform);
            element.transform.SetAsFirstSibling();
            // SetParent keeps the world transform by default, so the local scale is reset to one
            // under the new parent.
            element.transform.localScale = Vector3.one;
            var script = element.GetComponent(typeof(KillLogElementUI)) as KillLogElementUI;
            // A weapon id unknown to static game data becomes null, which makes the row show its
            // death sprite.
            var weapon = CoreModel.StaticGameData.ContainWeapon(weaponId) ? CoreModel.StaticGameData.GetWeapon(weaponId) : null;
            script.SetData(weapon, killer, victim, killEvent);
            // The clone is activated only after SetData, so its Update never runs with an unset
            // destroy time.
            element.SetActive(true);
        }

        public void ShowText(string text) {
            var element = Instantiate(defaultTextListElement);
            element.transform.SetParent(transform);
            element.transform.SetAsFirstSibling();
            element.transform.localScale = Vector3.one;
            var script = element.GetComponent(typeof(TextLogElementUI)) as TextLogElementUI;
            script.TextField = text;
            element.SetActive(true);
        }
    }
}
