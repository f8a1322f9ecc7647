/*
 * Lists the player's friends from either the platform social API or Facebook, chosen by the
 * serialized _type. On enable it checks sign-in, clears old rows, shows the loading panel and
 * starts the matching request. The callback clones a hidden template row for each friend and fills
 * in the name and avatar. It shows a no-friends panel when the list is empty and then hides the
 * loading panel. Any other service value only shows the not-authorized panel. Rows are destroyed
 * on disable and before each reload.
 */
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.OurUtils;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Network;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class FriendsPanel : MonoBehaviour
{
  [SerializeField]
  private AuthorizationService _type;

  [SerializeField]
  private RectTransform _friendTemplate;

  [SerializeField]
  private GameObject _noFriendsPanel;

  [SerializeField]
  private GameObject _loadingPanel;

  [SerializeField]
  private GameObject _noAuthorizedPanel;

  private readonly List<FriendElement> _friendElements = new List<FriendElement>();

  private void Awake()
  {
    _friendTemplate.gameObject.SetActive(false);
    _noFriendsPanel.SetActive(false);
    _noAuthorizedPanel.SetActive(false);
    SetLoadingState(false);
  }

  private void OnEnable()
  {
    if (_type == AuthorizationService.GameCenter)
    {
      if (!Social.localUser.authenticated)
      {
        _noAuthorizedPanel.SetActive(true);
        return;
      }

      // Clearing before loading stops rows from an earlier enable from piling up.
      Clear();
      _noFriendsPanel.SetActive(false);
      _noAuthorizedPanel.SetActive(false);
      SetLoadingState(true);

      Social.localUser.LoadFriends(OnFriendsLoaded);
    }
    else if (_type == AuthorizationService.Facebook)
    {
      if (!FB.IsLoggedIn)
      {
        _noAuthorizedPanel.SetActive(true);
        return;
      }

      Clear();
      _noFriendsPanel.SetActive(false);
      _noAuthorizedPanel.SetActive(false);
      SetLoadingState(true);

      // The response goes to the FBResult overload of OnFriendsLoaded; the platform path above
      // uses the bool overload.
      FB.API("me/friends", Facebook.HttpMethod.GET, OnFriendsLoaded, null);
    }
    else
    {
      _noAuthorizedPanel.SetActive(true);
    }
  }

  private void OnFriendsLoaded(FBResult result)
  {
    // On an error the loading panel is hidden but the no-friends panel is not shown, so the list
    // stays empty.
    if (!string.IsNullOrEmpty(result.Error))
    {
      SetLoadingState(false);
      return;
    }

    var json = JSONNode.Parse(result.Text);
    // Expects a JSON body whose data array holds name and id fields, mapped through FacebookUser.
    var users = json["data"].Deserialize<List<FacebookUser>>();
    foreach (var user in users)
    {
      var friend = Instantiate(_friendTemplate);
      var friendElement = friend.GetComponent<FriendElement>();
      friend.SetParent(_friendTemplate.parent, false);
      friend.gameObject.SetActive(true);
      _friendElements.Add(friendElement);

      friendElement.Nickname.text = user.Name;

      // Each avatar loads in its own request. The row first appears with only the name, and its
      // sprite is set later, only if the picture arrives without an error.
      FB.API(user.Id + "/picture", Facebook.HttpMethod.GET, fbResult =>
      {
        if (string.IsNullOrEmpty(fbResult.Error) && fbResult.Texture != null)
        {
          friendElement.Avatar.sprite = Sprite.Create(fbResult.Texture,
            new Rect(0, 0, fbResult.Texture.width, fbResult.Texture.height),
            new Vector2(0.5f, 0.5f));
        }
      }, null);
    }

    if (users.Count == 0)
    {
      _noFriendsPanel.SetActive(true);
    }

    SetLoadingState(false);
  }

  /// <summary>
  /// Describes one friend entry in the JSON. Id is a long and is turned into a string when the
  /// picture path is built.
  /// </summary>
  public struct FacebookUser
  {
    [JsonFieldName("name")]
    public string Name;

    [JsonFieldName("id")]
    public long Id;
  }

  /// <summary>
  /// Ignores the success flag and builds the list from Social.localUser.friends either way, on the
  /// game thread.
  /// </summary>
  private void OnFriendsLoaded(bool success)
  {
    PlayGamesHelperObject.RunOnGameThread(() =>
    {
      StartCoroutine(GenerateFriendList());
    });
  }

  private IEnumerator GenerateFriendList()
  {
    foreach (var friend in Social.localUser.friends)
    {
      var instantiatedFriend = Instantiate(_friendTemplate);
      var friendElement = instantiatedFriend.GetComponent<FriendElement>();
      instantiatedFriend.SetParent(_friendTemplate.parent, false);
      instantiatedFriend.gameObject.SetActive(true);
      _friendElements.Add(friendElement);

      string avatarUrl = string.Empty;
      var friendProfile = ((PlayGamesUserProfile) friend);
      avatarUrl = friendProfile.AvatarURL;

      // Loads friend images one after another, so the list fills gradually and the loading panel
      // stays up until the last image finishes.
      yield return StartCoroutine(friendProfile.LoadImage());

      // Makes a sprite only when an image exists and the avatar URL is not empty; otherwise the
      // cloned template avatar stays.
      if (friend.image != null && avatarUrl != string.Empty)
      {
        friendElement.Avatar.sprite = Sprite.Create(friend.image,
          new Rect(0, 0, friend.image.width, friend.image.height),
          new Vector2(0.5f, 0.5f));
      }

      friendElement.Nickname.text = friend.userName;
      friendElement.Status.text = friend.state.ToString();

      // Offline is red, online or playing is green, and away or busy is yellow; any other state
      // keeps the template's color.
      switch (friend.state)
      {
        case UserState.Offline:
          friendElement.Status.color = Color.red;
          break;
        case UserState.Online:
        case UserState.Playing:
          friendElement.Status.color = Color.green;
          break;
        case UserState.OnlineAndAway:
        case UserState.OnlineAndBusy:
          friendElement.Status.color = Color.yellow;
          break;
      }
    }

    if (Social.localUser.friends.Length == 0)
    {
      _noFriendsPanel.SetActive(true);
    }

    SetLoadingState(false);
  }

  private void SetLoadingState(bool state)
  {
    _loadingPanel.SetActive(state);
    // Hides the friend list container while loading.
    _friendTemplate.parent.gameObject.SetActive(!state);
  }

  private void OnDisable()
  {
    Clear();
  }

  private void Clear()
  {
    foreach (var friendElement in _friendElements)
    {
      Destroy(friendElement.gameObject);
    }

    _friendElements.Clear();
  }
}
