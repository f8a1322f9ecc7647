/*
 * Builds and runs the daily bonus calendar panel. LoadRewards clones a hidden template row for
 * each reward into the scroll view, marks past days as checked, tints every seventh day and the
 * last day, highlights today's reward, then positions the scroll bar and shows or hides the
 * double-reward button. Clicking today's row either claims the reward directly or opens a message
 * box offering the ad-doubled version. Either claim path plays a sound, asks the model to grant
 * the bonus, and returns to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using CaltaTix.Legion.Dom;
using System.Linq;

public class MainMenuUiDailyBonusBehaviour : MainMenuUiPanelBase
{
    [Header("Reward reference for instantiate")]
    public MainMenuUiDailyBonusScrollItem _itemReference;

    AdsMediationBehaviour _adsBehaiour;

    [Header("Scroll rect")]
    public Scrollbar _scrollBar;
    public ScrollRect _scrollRect;

    public RectTransform _scrollView;

    public List<MainMenuUiDailyBonusScrollItem> _scrollViewItems = new List<MainMenuUiDailyBonusScrollItem>();

    MainMenuUiState _mainMenuUiState;

    /// <summary>
    /// Position of today's claimable reward in _scrollViewItems. It stays -1 until LoadRewards
    /// runs, and TryClaimRewardByItem ignores clicks while it is -1.
    /// </summary>
    int _currentRewaredIndex = -1;

    [Header("Sounds")]
    public AudioClip _claimSound;

    [Header("Buttons")]
    public Button _doubleButton;

    void Awake()
    {
        _adsBehaiour = FindObjectOfType<AdsMediationBehaviour>();
    }

    // Use this for initialization
    void Start()
    {
        if (_mainMenuUiState == null)
        {
            _mainMenuUiState = FindObjectOfType<MainMenuUiState>();
        }
    }

    /// <summary>
    /// The button starts out visible when an ad campaign is ready. It is then hidden if today's
    /// reward is a weapon, rented weapon, customize item or chest. It also reads _scrollViewItems
    /// at _currentRewaredIndex, so items must be loaded before the index is used.
    /// </summary>
    void UpdateDoubleButton()
    {
        if (_doubleButton != null)
        {
            bool active = _adsBehaiour != null && _adsBehaiour.IsAnyCampingReady();

            if (_scrollViewItems.Count > 0)
            {
                var activeItem = _scrollViewItems[_currentRewaredIndex];
                if (activeItem != null)
                {
                    var reward = activeItem.Reward;
                    if (reward.RewardType == UserRewardType.UserWeapon ||
                        reward.RewardType == UserRewardType.RentWeapon 
                        || reward.RewardType == UserRewardType.CustomizeItem
                        || reward.RewardType == UserRewardType.Chest)
                    {
                        active = false;
                    }
                }
            }

            _doubleButton.gameObject.SetActive(active);
        }
    }

    void OnEnable()
    {
        // Both updates run again here because LoadRewards may have run while the panel was
        // inactive, and UpdateScrollBar starts no coroutine in that case.
        UpdateScrollBar();

        UpdateDoubleButton();
    }

    // Load rewards
    public void LoadRewards(List<UserReward> dailyRewards, int currentReward)
    {
        _currentRewaredIndex = currentReward;

        // The template stays hidden so it never appears as a row itself; each clone is activated
        // explicitly after it is parented.
        if (_itemReference != null && _itemReference.gameObject.activeSelf)
        {
            _itemReference.gameObject.SetActive(false);
        }

        // Previous clones are destroyed first, so loading twice does not stack two calendars.
        ClearRewards();

        int dayCounter = 0;
        foreach (var reward in dailyRewards)
        {
            dayCounter++;
            GameObject prefab = Instantiate(_itemReference.gameObject, _scrollView.transform.position, _scrollView.transform.rotation) as GameObject;
            prefab.transform.SetParent(_scrollView.transform);
            // SetParent keeps the world transform by default, which alters the local scale, so the
            // scale is reset to one.
            prefab.transform.localScale = Vector3.one;
            prefab.gameObject.SetActive(true);

            // Init component
            MainMenuUiDailyBonusScrollItem item = prefab.GetComponent<MainMenuUiDailyBonusScrollItem>();
            if (item == null)
            {
                throw new System.NullReferenceException("No scrolview item!");
            }

            item.Reward = reward;
            item._dayText.text = I2.Loc.ScriptLocalization.Get("Day") + " " + dayCounter;

            _scrollViewItems.Add(item);
        }

        // This tints the item just before every multiple of seven. With 15 items, i = 7 marks
        // index 6 and i = 14 marks index 13.
        for (int i = 0; i < _scrollViewItems.Count; i++)
        {
            if (i % 7 == 0 && i > 0)
            {
                _scrollViewItems[i - 1].Highlight = DailyRewardHighlighType.HOLIDAY;
            }
        }

        // Every day before today is shown as already claimed. With currentReward 3, items 0, 1 and
        // 2 get the checked mark.
        if (_currentRewaredIndex > 0)
        {
            for (int i = 0; i < _currentRewaredIndex; i++)
            {
                _scrollViewItems[i].MarkAsChecked();
            }
        }


        // The last day is always tinted, and today's highlight is applied after this. If today is
        // also a holiday or the last day, HIGHLIGHT wins.
        _scrollViewItems.Last().Highlight = DailyRewardHighlighType.HOLIDAY;

        var currentReward_ = _scrollViewItems[currentReward];
        if(currentReward_ != null)
        {
            currentReward_.Highlight = DailyRewardHighlighType.HIGHLIGHT;
        }

        UpdateScrollBar();

        UpdateDoubleButton();
    }

    void ClearRewards()
    {
        if (_scrollViewItems == null)
        {
            _scrollViewItems = new List<MainMenuUiDailyBonusScrollItem>();
        }

        foreach (var item in _scrollViewItems)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }

        _scrollViewItems.Clear();
    }

    void UpdateScrollBar()
    {
        if (gameObject.activeSelf && gameObject.activeInHierarchy)
        {
            StartCoroutine(UpdateScrollRoute());
        }
    }

    /// <summary>
    /// This waits until the end of the frame so the freshly added rows are in place before the bar
    /// is set. The bar is set to 1 - index / count, with count clamped to at least 1. For example,
    /// index 3 of 10 items gives 0.7, and with no items the divisor is 1.
    /// </summary>
    IEnumerator UpdateScrollRoute()
    {
        yield return new WaitForEndOfFrame();
        _scrollBar.value = 1 - (((float)_currentRewaredIndex) / Mathf.Clamp(_scrollViewItems.Count, 1, float.MaxValue));
    }

    public override void ReturnBack()
    {
        base.ReturnBack();
        _mainMenuUiState.ChangeState(MainMenuUiState.UserInterfaceState.MainMenu);
    }

   // Click select on item
   public void TryClaimRewardByItem(MainMenuUiDailyBonusScrollItem item)
    {
        if(_currentRewaredIndex == -1)
        {
            return;
        }

        // The loop only acts when the clicked item is the one at today's index, so clicks on other
        // days do nothing.
        for (int i = 0; i < _scrollViewItems.Count; i++)
        {
            var scrollItem = _scrollViewItems[i];
            if(i == _currentRewaredIndex)
            {
                // This list of types differs from UpdateDoubleButton: a RentWeapon reward still
                // gets the doubling choice box here.
                bool showDouble = !(item.Reward.RewardType == UserRewardType.Chest
                    || item.Reward.RewardType == UserRewardType.CustomizeItem
                    || item.Reward.RewardType == UserRewardType.UserWeapon);
               
                if (showDouble) { 
                    if (scrollItem == item)
                    {
                        // TryGetDoubleReward and TryGetReward are handed to the message box as its
                        // two callbacks, so the claim happens only after the player chooses.
                        FindObjectOfType<MainMenuUiMessageBox>().ShowMessageBoxWithCallbacks(I2.Loc.ScriptLocalization.Get("Warning"),
                        I2.Loc.ScriptLocalization.Get("DoYouWandDoubleReward"), MainMenuUiMessageBoxType.MessageChoose, TryGetDoubleReward, TryGetReward,true);

                        break;
                    }
                } else if (scrollItem == item)
                {
                    TryGetReward();
                }
            }
        }
    }

    public void TryGetReward()
    {
        if (_claimSound != null)
        {
            PW_AudioSys.instance.Play(_claimSound, Camera.main.transform);
        }

        // The model grants the reward; the panel itself changes no reward state.
        CoreModel.Quark.GiveDailyBonus();

        // ReturnBack runs base.ReturnBack and then switches the UI state to the main menu, closing
        // the calendar after any claim.
        ReturnBack();
    }

    public void TryGetDoubleReward()
    {
        if (_claimSound != null)
        {
            PW_AudioSys.instance.Play(_claimSound, Camera.main.transform);
        }

        CoreModel.Quark.GiveDailyBonusAdvert();

        ReturnBack();
    }
}
