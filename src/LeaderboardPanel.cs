/*
 * Shows one leaderboard, from Google Play Games or Facebook depending on _type, as rows cloned
 * from a hidden template. Each enable clears old rows, checks sign-in, shows the loading panel and
 * requests scores. Results are handled on the game thread, and rows are keyed by user ID in
 * _scoreElements. For Play Games, profile names replace the IDs once Social.LoadUsers returns.
 * Disabling destroys every row, and results that arrive after the object is deactivated are
 * dropped.
 */
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Network;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class LeaderboardPanel : MonoBehaviour
{
    [SerializeField] private AuthorizationService _type;
    [SerializeField] private string _leaderboardId;
    [SerializeField] private RectTransform _scoreTemplate;
    [SerializeField] private GameObject _noScoresPanel;
    [SerializeField] private GameObject _loadingPanel;
    [SerializeField] private GameObject _noAuthorizedPanel;

    [SerializeField] private GameObject _tempFacebookOnbject;

    void Awake()
    {
        // With Facebook off, the component disables itself here, so Unity does not call OnEnable
        // and no request is made; the extra object is hidden as well.
        if (_type == AuthorizationService.Facebook)
        {
            if (!FacebookAuth.Enabled)
            {
                enabled = false;
                _tempFacebookOnbject.SetActive(false);
                return;
            }
            _tempFacebookOnbject.SetActive(true);
        }

        _scoreTemplate.gameObject.SetActive(false);
        _noScoresPanel.SetActive(false);
        _noAuthorizedPanel.SetActive(false);
        SetLoadingState(false);
    }

    private void OnEnable()
    {
        _noAuthorizedPanel.SetActive(false);
        if (_type == AuthorizationService.GooglePlay)
        {
            if (!Social.localUser.authenticated)
            {
                _noAuthorizedPanel.SetActive(true);
                return;
            }
            Clear();
            _noScoresPanel.SetActive(false);
            SetLoadingState(true);
            // Asks for the top 100 public all-time scores; OnScoresLoaded2 moves the handling to
            // the game thread before the UI is touched.
            PlayGamesPlatform.Instance.LoadScores(_leaderboardId, LeaderboardStart.TopScores, 100,
                GooglePlayGames.BasicApi.LeaderboardCollection.Public, GooglePlayGames.BasicApi.LeaderboardTimeSpan.AllTime, OnScoresLoaded2);
        }
        else if (_type == AuthorizationService.Facebook)
        {
            if (!FB.IsLoggedIn)
            {
                _noAuthorizedPanel.SetActive(true);
                return;
            }
            Clear();
            _noScoresPanel.SetActive(false);
            SetLoadingState(true);
            FB.API(FB.AppId + "/scores", Facebook.HttpMethod.GET, OnScoresLoaded);
        }
    }

    private void OnScoresLoaded(FBResult result)
    {
        if (!gameObject.activeSelf)
            return;
        // On error the loading panel is hidden, and neither rows nor the no-scores panel are
        // shown.
        if (!string.IsNullOrEmpty(result.Error))
        {
            SetLoadingState(false);
            return;
        }
        var data = JSONNode.Parse(result.Text);
        var scores = data["data"].Deserialize<List<FacebookScore>>();
        // Sorted highest first so row order follows the score.
        scores = scores.OrderByDescending(score => score.Score).ToList();
        foreach (var score in scores)
        {
            var t = Instantiate(_scoreTemplate);
            var element = t.GetComponent<ScoreElement>();
            t.parent = _scoreTemplate.parent;
            t.localScale = Vector3.one;
            t.gameObject.SetActive(true);
            // Rows are keyed by user ID; Dictionary.Add throws on a repeated ID.
            _scoreElements.Add(score.User.Id.ToString(), element);
            element.Nickname.text = score.User.Name;
            element.Score.text = score.Score.ToString();
        }
        SetLoadingState(false);
        if (scores.Count == 0)
        {
            _noScoresPanel.SetActive(true);
            return;
        }
    }

    public void ShowPlayGames()
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI(_leaderboardId);
    }

    private void OnScoresLoaded2(LeaderboardScoreData data)
    {
        PlayGamesHelperObject.RunOnGameThread(() => GenerateScoreList(data.Scores));
    }

    private readonly Dictionary<string, ScoreElement> _scoreElements = new Dictionary<string, ScoreElement>();

    private void OnScoresLoaded(IScore[] scores)
    {
        PlayGamesHelperObject.RunOnGameThread(() => GenerateScoreList(scores));
    }

    /// <summary>
    /// Each Play Games row first shows the user ID as its nickname, and OnLoadedUsers later swaps
    /// in the real name.
    /// </summary>
    private void GenerateScoreList(IScore[] scores)
    {
        if (!gameObject.activeSelf)
            return;
        foreach (var score in scores)
        {
            var t = Instantiate(_scoreTemplate);
            var element = t.GetComponent<ScoreElement>();
            t.parent = _scoreTemplate.parent;
            t.localScale = Vector3.one;
            t.gameObject.SetActive(true);
            _scoreElements.Add(score.userID, element);
            element.Nickname.text = score.userID;
            if (_leaderboardId == "LEADERBOARD_KD_ID")
            {
                // The K/D board stores values in tenths: 25 becomes 2.5, shown in green, and 8
                // becomes 0.8, shown in red.
                float dd = score.value / 10f;
                dd = float.IsNaN(dd) ? 0 : dd;

                element.Score.text = $"{dd:F1}";
                element.Score.color = dd < 1 ? Color.red : Color.green;
            }
            else if (_leaderboardId == "LEADERBOARD_TIME_ONLINE_ID")
            {
                // The time board stores milliseconds: 5,400,000 gives 1 total hour, 30 minutes and
                // 0 seconds, shown as "1:30:0" without zero padding.
                var timeSpan = System.TimeSpan.FromMilliseconds(score.value);
                element.Score.text = $"{(int)timeSpan.TotalHours}:{timeSpan.Minutes}:{timeSpan.Seconds}";
            }
            else
            {
                element.Score.text = ((int)score.value).ToString();
            }
        }
        // With no entries the loading panel is hidden here, because OnLoadedUsers will not run;
        // otherwise loading stays up until the names arrive.
        if (scores.Length == 0) {
           SetLoadingState(false);
           _noScoresPanel.SetActive(true);
            return;
        }
        Social.LoadUsers(_scoreElements.Keys.ToArray(), OnLoadedUsers);
    }

    private void OnLoadedUsers(IUserProfile[] userProfiles)
    {
        // The UI work runs on the game thread; each profile's name replaces the ID placeholder in
        // the row found by that ID.
        PlayGamesHelperObject.RunOnGameThread(() =>
        {
            if (!gameObject.activeSelf)
                return;
            SetLoadingState(false);
            foreach (var userProfile in userProfiles)
                _scoreElements[userProfile.id].Nickname.text = userProfile.userName;
        });
    }

    /// <summary>
    /// The loading panel and the container holding the rows are shown opposite each other.
    /// </summary>
    private void SetLoadingState(bool state)
    {
        _loadingPanel.SetActive(state);
        _scoreTemplate.parent.gameObject.SetActive(!state);
    }

    void OnDisable()
    {
        Clear();
    }

    /// <summary>
    /// Destroys every row object and empties the map, so the next load can use the same user IDs as
    /// keys again.
    /// </summary>
    private void Clear()
    {
        foreach (var keyValue in _scoreElements)
        {
            Destroy(keyValue.Value.gameObject);
        }
        _scoreElements.Clear();
    }

    /// <summary>
    /// Maps one Facebook score entry: "score" to Score and "user" to the FriendsPanel user type.
    /// </summary>
    private struct FacebookScore
    {
        [JsonFieldName("score")]
        public int Score;
        [JsonFieldName("user")]
        public FriendsPanel.FacebookUser User;
    }
}
