/*
 * Shows the chests won in a match as a list that builds up over time. OnChestsReceived stores the
 * rewards and clears old elements. OnEnable starts a coroutine that adds one ChestElement every
 * 0.4 seconds, and OnDisable destroys them all. ChestElement fills one row with the player name,
 * an icon loaded from Resources and the localized chest name.
 */
using System.Collections;
using System.Collections.Generic;
using CaltaTix.Legion;
using UnityEngine;

public class ChestElement : LegionBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Text _playerName;
    [SerializeField]
    private UnityEngine.UI.Image _chestIcon;
    [SerializeField]
    private UnityEngine.UI.Text _chestName;

    public void SetInfo(string playerName, string chestName) {
        _playerName.text = playerName;
        // The icon path is "Chest/" plus the chest name, and the same name is the localization
        // key.
        _chestIcon.sprite = Resources.Load<Sprite>("Chest/" + chestName);
        _chestName.text = I2.Loc.ScriptLocalization.Get(chestName);
    }
}

public class ChestsUi : LegionBehaviour
{
    [SerializeField]
    private ChestElement _chestElementTemplate;
    [SerializeField]
    private RectTransform _container;
    private List<ChestReward> _chestList = new List<ChestReward>();
    private List<ChestElement> _chestElements = new List<ChestElement>();

    private void Awake() {
        _chestElementTemplate.gameObject.SetActive(false);
    }

    private void OnEnable() {
        // Only the stored rewards are checked; leftover elements are destroyed only when a reward
        // list exists.
        if (_chestList.Count > 0) {
            DestroyUiElements();
        }
        StartCoroutine(AnimateChests());
    }

    private void OnDisable() {
        DestroyUiElements();
    }

    private IEnumerator AnimateChests() {
        float time = 0.4f;
        foreach (ChestReward chestReward in _chestList) {
            // Rewards with chest id 0 are skipped without waiting.
            if (chestReward.ChestId == 0)
                continue;
            var chest = CoreModel.StaticGameData.GetChest(chestReward.ChestId);
            var player = CoreModel.QuarkTournament.GetRoomPlayer(chestReward.UserId);
            ChestElement chestElement = Instantiate(_chestElementTemplate);
            // Passing true keeps the element's world position when it is reparented.
            chestElement.transform.SetParent(_container, true);
            chestElement.SetInfo(player.NameWithClan, chest.Name);
            chestElement.gameObject.SetActive(true);
            _chestElements.Add(chestElement);
            yield return new WaitForSeconds(time);
        }
    }

    public void OnChestsReceived(List<ChestReward> chestRewards) {
        // The caller's list is stored rather than a copy, so ClearData empties that same list.
        _chestList = chestRewards;
        DestroyUiElements();
    }

    private void DestroyUiElements() {
        foreach (ChestElement chestElement in _chestElements) {
            Destroy(chestElement.gameObject);
        }
        _chestElements.Clear();
    }

    public void ClearData() {
        _chestList.Clear();
    }
}
