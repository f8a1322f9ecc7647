/*
 * One kill-feed row. SetData shows the killer and victim names coloured by team, a weapon icon and
 * a headshot marker. The row then destroys its own GameObject six seconds after SetData or when
 * OnAnimationOver runs, whichever comes first.
 */
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.UI {
    public class KillLogElementUI : LegionBehaviour {
        private const float LIFE_TIME = 6;

        public Color allyTeamPlayerColor;
        public Color enemyTeamPlayerColor;
        public Color deathmatchPlayerColor;

        public Text leftField;
        public Text rightField;
        public Image image;
        public GameObject HeadImage;
        private QuarkRoomPlayer _killer;
        private QuarkRoomPlayer _victim;
        [SerializeField]
        private Sprite _deathSprite;
        private WeaponTemplate _weaponTemplate;
        private WeaponViewSettings _weaponViewData;

        private float _destroyTime;

        public void SetData(WeaponTemplate weapon, QuarkRoomPlayer killer, QuarkRoomPlayer victim, int killEvent) {
            // Before SetData runs, _destroyTime is 0, so Update would destroy the row on its first
            // active frame; KillLogUI activates the clone only after this call.
            _destroyTime = Time.time + LIFE_TIME;
            if (killer == null) {
                throw new System.ArgumentNullException("killer");
            }

            if (victim == null) {
                throw new System.ArgumentNullException("victim");
            }
            _weaponTemplate = weapon;
            // A null weapon or missing view data makes the icon fall back to _deathSprite below.
            _weaponViewData = weapon != null ? ViewSettings.GetWeaponViewDataById(_weaponTemplate.Id) : null;

            _killer = killer;
            _victim = victim;

            var rewardType = (RewardType)killEvent;

            // killEvent is the raw integer of a RewardType; only Headshot and LongShot show the
            // head icon.
            HeadImage.SetActive(rewardType == RewardType.Headshot || rewardType == RewardType.LongShot);



            leftField.color = GetPlayerColor(_killer);
            rightField.color = GetPlayerColor(_victim);

            image.sprite = _weaponViewData != null ? _weaponViewData.WeaponShopSprite : _deathSprite;
            leftField.text = _killer.NameWithClan;

            // When killer and victim are the same player, the right side shows the localized
            // self-kill text in deathmatchPlayerColor instead of a name.
            var isDeathMatch = _killer.Equals(_victim);
            if ( isDeathMatch) {
                rightField.color = deathmatchPlayerColor;
            }

            rightField.text = !isDeathMatch ? _victim.NameWithClan : I2.Loc.ScriptLocalization.Get("SucidedSelf");
        }

        private Color GetPlayerColor(QuarkRoomPlayer player) {
            // In team modes the colour depends on whether the local player counts this player as
            // an ally; otherwise every name uses deathmatchPlayerColor.
            if (CoreModel.QuarkTournament.RequireTeams) {
                return CoreModel.LocalQuarkPlayer.IsAlly(player) ? allyTeamPlayerColor : enemyTeamPlayerColor;
            }

            return deathmatchPlayerColor;
        }
        
        void Update() {
            if (_destroyTime < Time.time){
                Destroy(gameObject);
            }
        }
        private void OnAnimationOver() {
            Destroy(gameObject);                
        }
    }
}
