/*
 * Fills a main-menu statistics screen from CoreModel.Profile: counters, K/D and win ratios with
 * fill images, play time in its largest whole unit, the favorite non-melee weapon, the rank icon
 * and the platform avatar. Start reads the counters once and subscribes to CoreModel.DataUpdated
 * and Quark errors, and OnDestroy removes both subscriptions. Each time the panel is shown,
 * OnEnable refreshes the weapon, rank and avatar; data updates refresh only the weapon and rank.
 * The name field submits a new username, and a name-in-use error opens a message box.
 */
using System.Collections;
using System.Text.RegularExpressions;
using GooglePlayGames;
using I2.Loc;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.UI.Statistics
{
    public class StatisticsPanel : MainMenuUiPanelBase
    {
        public Text KillsText;
        public Text DeathsText;
        public Text WinsText;
        public Text LoosesText;
        public Text LevelText;
        public Text GrenadeKills;
        public Text Headshots;
        public Text Longshots;
        public Text DoubleKills;
        public Text TrippleKills;
        public Text SuicideText;
        public Text FavoriteWeaponText;
        public Text KdText;
        public Text WdText;
        public Text SecondsPlay;
        public Text _playerId;
        public Text AssistsKill;
        public Text MeleeKills;
        public InputField NameField;

        public Image KdImage;
        public Image WdImage;

        public Image FavoriteWeaponImage;
        public Image RankImage;
        public Image AvatarImage;
       

        private MainMenuUiMessageBox _messageBox;
        // Use this for initialization
        void Start()
        {
            _messageBox = FindObjectOfType<MainMenuUiMessageBox>();
            NameField.text = CoreModel.Profile.Username;

            // These handlers stay subscribed while the panel is disabled and are removed only in
            // OnDestroy, so that no events reach a destroyed panel.
            CoreModel.DataUpdated += OnDataUpdated;
            CoreModel.Quark.OnError += OnError;
            // The counters and ratios are written only here, once per panel lifetime.
            SetProfileData();
        }

        /// <summary>
        /// On first activation Unity calls OnEnable before Start, so these run before the Start
        /// subscriptions exist and then again on every re-show.
        /// </summary>
        void OnEnable()
        {
            UpdateFavoriteWeapon();
            UpdateRankIco();
            StartCoroutine(UpdateAvatarImage());
        }

        private void SetProfileData()
        {
            if (CoreModel.Profile != null)
            {
                var s = CoreModel.Profile.Statistics;
                _playerId.text = UiResources.CreatePlayerIdString(CoreModel.Profile.Id, CoreModel);
                KillsText.text = s.KillCount.ToString();
                DeathsText.text = s.DeathCount.ToString();
                WinsText.text = s.WinCount.ToString();
                LoosesText.text = s.TotalPlayCount.ToString();
                LevelText.text = CoreModel.Profile.Level.ToString();
                GrenadeKills.text = s.GrenadeKills.ToString();
                Headshots.text = s.Headshots.ToString();
                Longshots.text = s.Longshots.ToString();
                DoubleKills.text = s.DoubleKillCount.ToString();
                TrippleKills.text = s.TripleKillCount.ToString();
                SuicideText.text = s.SuicideCount.ToString();
                AssistsKill.text = s.AssistCount.ToString();
                MeleeKills.text = s.MeleeKillCount.ToString();
                // The counts are cast to float so the ratio keeps its fraction; with no kills and
                // no deaths 0/0 gives NaN, which the next line turns into 0. Example: 7 kills and
                // 5 deaths give 1.4, shown as "1.4" in green.
                var kd = (float)s.KillCount / (float)s.DeathCount;
                kd = float.IsNaN(kd) == true ? 0 : kd;                
                KdText.text = $"{kd:F1}\r\nK/D";
                KdText.color = kd < 1 ? Color.red : Color.green;
                // Image.fillAmount is limited to 0–1, so a K/D of 1 or more shows a full image.
                KdImage.fillAmount = kd;
               
                // Same scheme for wins against total plays, but the text color is left as it is.
                var wd = (float)s.WinCount / (float)s.TotalPlayCount;
                wd = float.IsNaN(wd) == true ? 0 : wd;
                WdText.text = $"{wd:F1}\r\nW/D";
                WdImage.fillAmount = wd;

                // Only the largest unit with a nonzero whole count is shown. For example, 5400
                // seconds is 0 whole days but 1 whole hour, giving "1" plus the hour word. Each
                // branch passes its count and three localized word forms to
                // Utilities.GetDeclension. With zero seconds no branch runs, and the text keeps
                // whatever it held.
                var timeSpan = System.TimeSpan.FromSeconds(s.PlaySeconds);
                if ((int) timeSpan.TotalDays > 0)
                {
                    SecondsPlay.text = $"{(int) timeSpan.TotalDays} {Utilities.GetDeclension((int)timeSpan.TotalDays, ScriptLocalization.Get("day1"),ScriptLocalization.Get("day2"),ScriptLocalization.Get("day3"))}";
                }
                else if((int)timeSpan.TotalHours > 0)
                {
                    SecondsPlay.text = $"{(int)timeSpan.TotalHours} {Utilities.GetDeclension((int)timeSpan.TotalHours, ScriptLocalization.Get("hour1"), ScriptLocalization.Get("hour2"), ScriptLocalization.Get("hour3") )}";
                }
                else if ((int)timeSpan.TotalMinutes > 0)
                {
                    SecondsPlay.text = $"{(int)timeSpan.TotalMinutes} {Utilities.GetDeclension((int)timeSpan.TotalMinutes, ScriptLocalization.Get("minuts1"), ScriptLocalization.Get("minuts2"), ScriptLocalization.Get("minuts3"))}";
                }
                else if ((int)timeSpan.TotalSeconds > 0)
                {
                    SecondsPlay.text = $"{(int)timeSpan.TotalSeconds} {Utilities.GetDeclension((int)timeSpan.TotalSeconds, ScriptLocalization.Get("seconds1"), ScriptLocalization.Get("seconds2"), ScriptLocalization.Get("seconds3"))}";
                }
            }

        }

        public void OnChangeName()
        {
            // \p{Cs} matches UTF-16 surrogate code units, so characters outside the Basic
            // Multilingual Plane, such as most emoji, are removed. The cleaned text is written
            // back so the field shows what is sent.
            NameField.text = Regex.Replace(NameField.text, @"\p{Cs}", string.Empty);
            var newName = NameField.text;
            CoreModel.ChangeUsername(newName);
        }

        private void OnDataUpdated()
        {
            UpdateFavoriteWeapon();
            UpdateRankIco();
            
        }

        private void OnError(QuarkError quarkError, string s)
        {
            // Only the name-in-use error is handled here; every other QuarkError is ignored by
            // this panel.
            if (quarkError == QuarkError.NameDidNotChanged)
            {
                _messageBox.ShowMessageBox(ScriptLocalization.Get("Nickname change names error"), ScriptLocalization.Get("Nickname is already used"), MainMenuUiMessageBoxType.Message, null, true);
            }
        }

        private void UpdateFavoriteWeapon()
        {
            // Walks the owned weapons, skips those whose template is in the melee slot and keeps
            // the one with most kills. Because the test is >= from 0, ties go to the weapon met
            // last and a zero-kill weapon still qualifies. If only melee weapons exist, the
            // previous text and image stay.
            var maxWepKills = 0;
            WeaponProfile maxWept = null;
            foreach (var weapon in CoreModel.Profile.Weapons.Values)
            {
                var weaponTemplate = CoreModel.StaticGameData.GetWeapon(weapon.Id);
                if (weaponTemplate.Slot == WeaponSlot.Melee)
                    continue;
                if (weapon.KillCount >= maxWepKills)
                {
                    maxWept = weapon;
                    maxWepKills = weapon.KillCount;
                }
            }
            if (maxWept != null)
            {
                var weaponId = maxWept.Id;
                // Wraps the static template in an ItemWeapon to get its display name and shop
                // icon.
                IItem favWepItem = new ItemWeapon(CoreModel.StaticGameData.GetWeapon(weaponId), CoreModel, ViewSettings);
                FavoriteWeaponText.text = favWepItem.GetDisplayName();
                FavoriteWeaponImage.sprite = favWepItem.GetShopIcon();
            }
        }

        private void UpdateRankIco()
        {
            RankImage.sprite = Utilities.GetRankIco(CoreModel.Profile.Level);
        }

        /// <summary>
        /// The avatar source follows the service recorded on the scene's Authorization object; any
        /// other service leaves the current avatar unchanged.
        /// </summary>
        private IEnumerator UpdateAvatarImage()
        {
            var authType = FindObjectOfType<Authorization>().AuthorizationType;
            if (authType == AuthorizationService.GooglePlay)
            {
                var user = (PlayGamesLocalUser)Social.localUser;
                var tempAvatarUrl = user.AvatarURL;
                // Waits until the Play Games user image has loaded before user.image is read; the
                // sprite then covers the whole texture with a centered pivot at 100 pixels per
                // unit.
                yield return StartCoroutine(user.LoadImage());

                Texture2D avatarImage = user.image;
                Sprite avatarSprite = Sprite.Create(avatarImage,
                                                    new Rect(0, 0, avatarImage.width, avatarImage.height),
                                                    new Vector2(0.5f, 0.5f),
                                                    100.0f);
                if (avatarSprite != null)
                {
                    AvatarImage.sprite = avatarSprite;
                }
            }
            else if (authType == AuthorizationService.Facebook)
            {
                // Requests a 150×150 profile picture; the callback assigns it only when there is
                // no error and a texture arrived.
                FB.API("me/picture?height=150&width=150", Facebook.HttpMethod.GET, fbResult =>
                {
                    if (string.IsNullOrEmpty(fbResult.Error) && fbResult.Texture != null)
                    {
                        AvatarImage.sprite = Sprite.Create(fbResult.Texture, new Rect(0, 0, fbResult.Texture.width, fbResult.Texture.height), new Vector2(.5f, .5f));
                    }
                });
            }
        }

        private void OnDestroy()
        {
            CoreModel.DataUpdated -= OnDataUpdated;
            CoreModel.Quark.OnError -= OnError;
        }
    }
}
