/*
 * Shows one battle participant's profile card. SetPlayer fills the name, ID, rank and kill/death
 * labels once and binds the matching Photon player. After that, Update refreshes the ping every
 * frame and updates the weapon label and image whenever that player's weapon custom property
 * changes. SetPlayer must run before the card shows ping or weapon data, because Update does
 * nothing while no Photon player is bound.
 */
using System;
using I2.Loc;
using UnityEngine;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using UnityEngine.UI;

namespace CaltaTix.Legion.UI {
    public class PlayerBattleProfileUI : LegionBehaviour {
        [SerializeField]
        private Text _playerNameField;

        [SerializeField]
        private Text _playerIdField;

        [SerializeField]
        private Image _playerRankIcon;

        [SerializeField]
        private Text _fragScoreField;

        [SerializeField]
        private Text _deathScoreField;

        [SerializeField]
        private Text _pingField;

        [SerializeField]
        private Text _weaponLabel;

        [SerializeField]
        private Image _weaponImage;

        private QuarkRoomPlayer _player;

        private int _weaponId;

        private PhotonPlayer _photonPlayer;

        void Update() {
            if (_photonPlayer == null) {
                return;
            }

            _pingField.text = "Ping: " + _photonPlayer.GetPing();

            // The weapon view changes only when the property exists and differs from the cached
            // id, so lookups and sprite assignment happen once per weapon switch.
            if (_photonPlayer.customProperties.ContainsKey("Player.WeaponId")) {
                var weaponId = (int) _photonPlayer.customProperties["Player.WeaponId"];

                if (_weaponId == weaponId) {
                    return;
                }

                _weaponId = weaponId;

                WeaponTemplate profile = CoreModel.StaticGameData.GetWeapon(_weaponId);
                _weaponLabel.text = ScriptLocalization.Get("Weapons/WeaponName" + profile.Name);

                WeaponViewSettings viewProfile = ViewSettings.GetWeaponViewDataById(_weaponId);
                _weaponImage.enabled = true;
                _weaponImage.sprite = viewProfile.WeaponShopSprite;
            }
        }

        public void SetPlayer(QuarkRoomPlayer player) {
            _player = player;

            _playerNameField.text = _player.NameWithClan;

            var rankIcon = Utilities.GetRankIco(_player.Rank);
            _playerRankIcon.sprite = rankIcon;

            // The formatted ID sits inside a rich-text color tag, so only the number renders
            // yellow.
            _playerIdField.text = "ID:<color=yellow>" + UiResources.CreatePlayerIdString(_player.Id, CoreModel) + "</color>";

            _fragScoreField.text = ScriptLocalization.Get("Kills") + ": " + _player.KillCount;
            _deathScoreField.text = ScriptLocalization.Get("Deaths") + ": " + _player.DeathCount;

            _photonPlayer = PhotonPlayer.Find(_player.PhotonId);
            if (_photonPlayer == null) {
                throw new InvalidOperationException("No photon player found by id " + _player.PhotonId);
            }
            _weaponLabel.text = string.Empty;
            _weaponImage.enabled = false;

            // -1 is the no-weapon marker, so the next Update that reads any other id refreshes the
            // label and image hidden just above.
            _weaponId = -1;
        }

        public void OnCloseButton() {
            gameObject.SetActive(false);
        }
    }
}
