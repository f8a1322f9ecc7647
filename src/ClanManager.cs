/*
 * Unity component that handles clan actions. Each action checks the player's clan state on
 * CoreModel and then sends a request through CoreModel.Quark. Server replies come back as Quark or
 * CoreModel events and are passed to the callbacks the caller supplied. Each kind of request keeps
 * a single pending callback in a field, so a new call replaces the previous one. The event
 * subscriptions made in Awake are removed in OnDestroy, and Start waits for the shop to load
 * before it looks up the clan offer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using Quark = CaltaTix.Legion.Quark;
using UnityEngine;

public class ClanManager : LegionBehaviour
{
    /// <summary>
    /// Set only when Start finishes waiting for the shop, so it is unassigned before then.
    /// </summary>
    public ShopOffer Offer { get; private set; }
    private MainMenuUiShopBehaviour _shopBehaviour;

    /// <summary>
    /// Unlike the invite and create callbacks, the list and info callbacks are never cleared, so
    /// they also receive later replies of the same kind.
    /// </summary>
    private Action<List<ClanShort>> _clallbackClanList;
    private Action<Clan> _callbackClanInfo;
    private Action _successInviteCallback, _failInviteCallback;
    private Action _successCreateClanCallback, _failCreateClanCallback;

    // Use this for initialization
    void Awake()
    {
        _shopBehaviour = FindObjectOfType<MainMenuUiShopBehaviour>();
        CoreModel.Quark.OnClanListReceived += OnClanListReceived;
        CoreModel.ExchangeError += OnExchangeError;
        CoreModel.Quark.OnClanInvite += OnClanInvite;
        CoreModel.Quark.OnClanUpdate += OnClanUpdate;
        CoreModel.Quark.OnClanInfoReceived += OnClanInfoReceived;
    }

    private void OnClanInfoReceived(Clan clan)
    {
        if (_callbackClanInfo != null)
            _callbackClanInfo(clan);
    }

    /// <summary>
    /// Any clan update fires the pending create callback, whatever the index or clan passed, and
    /// then clears it so it fires once.
    /// </summary>
    private void OnClanUpdate(int i, Clan clan)
    {
        if (_successCreateClanCallback != null)
        {
            _successCreateClanCallback();
            _successCreateClanCallback = null;
        }
    }

    private void OnClanInvite()
    {
        if (_successInviteCallback != null)
        {
            _successInviteCallback();
            _successInviteCallback = null;
        }
    }

    /// <summary>
    /// Only two error codes are handled here; any other code leaves every pending callback in
    /// place.
    /// </summary>
    private void OnExchangeError(Quark.QuarkError quarkError, string s)
    {
        switch (quarkError)
        {
            case Quark.QuarkError.FailInviteClan:
                if (_failInviteCallback != null)
                {
                    _failInviteCallback();
                    _failInviteCallback = null;
                }
                break;
            case Quark.QuarkError.ClanCreateTagExist:
                if (_failCreateClanCallback != null)
                {
                    _failCreateClanCallback();
                    _failCreateClanCallback = null;
                }
                break;
        }
    }

    private void OnClanListReceived(List<ClanShort> clans)
    {
        if (_clallbackClanList != null)
            _clallbackClanList(clans);
    }

    /// <summary>
    /// Polls once per frame until the shop model exists, because the offer lookup needs it.
    /// </summary>
    IEnumerator Start()
    {
        while (CoreModel.Shop == null)
        {
            yield return null;
        }
        ShopOffer clanOffer;
        CoreModel.Shop.TryGetSpecialItemOffer(OtherOfferType.Clan, out clanOffer);
        Offer = clanOffer;
    }

    public void BuyClanRequest(Action<ShopOffer> successBuy = null, Action failBuy = null)
    {
        if (CoreModel.IsInClan())
        {
            Debug.LogError("You already in clan, please exit");
            return;
        }
        // Offer may still be unassigned if this runs before Start has finished.
        _shopBehaviour.BuyItemRequest(Offer, successBuy, failBuy);
    }

    public void CreateClan(string clanName, string tag, Action successCallback = null, Action failCallback = null)
    {
        // The callbacks are stored before the checks, so when a local check fails they stay
        // pending and can fire on a later clan update or error.
        _successCreateClanCallback = successCallback;
        _failCreateClanCallback = failCallback;
        if (CoreModel.CanCreateClan())
        {
            if (!CoreModel.IsInClan())
                CoreModel.Quark.SendClanCreate(clanName, tag);
            else
                Debug.LogError("You already in clan, please exit");
        }
        else
        {
            Debug.LogError("You must buy clan");
        }
    }

    public void LeaveClan()
    {
        if (CoreModel.IsInClan())
            CoreModel.Quark.SendClanLeave();
        else
            Debug.LogError("You are not in clan");
    }

    public void KickFromClan(int userId)
    {
        if (CoreModel.IsInClan())
            CoreModel.Quark.SendClanKick(userId);
        else
            Debug.LogError("You are not in clan");
    }

    public void ChangeRole(int userId, ClanRole newRole)
    {
        if (CoreModel.IsInClan())
            CoreModel.Quark.SendClanChangeRole(userId, newRole);
        else
            Debug.LogError("You are not in clan");
    }

    public void ClanInvite(int userId, Action successCallback = null, Action failCallback = null)
    {
        _successInviteCallback = successCallback;
        _failInviteCallback = failCallback;
        // Admits any role whose enum value is not above Moderator's, so the enum ordering decides
        // who may invite.
        if (CoreModel.ClanRole <= ClanRole.Moderator)
            CoreModel.Quark.SendClanInvite(userId);
        else
            Debug.LogError("You are not moderator or admin");

    }

    public void ClanJoin(int clanId)
    {
        if (!CoreModel.IsInClan())
            CoreModel.Quark.SendClanJoin(clanId);
        else
            Debug.LogError("You already in clan, please exit");
    }

    public void ClanSetMessage(string message)
    {
        if (CoreModel.IsInClan())
            CoreModel.Quark.SendClanSetMessage(message);
        else
            Debug.LogError("You are not in clan");
    }

    public void NotificationRead(int id)
    {
        // The local read flag is set before the server call and does not wait for any reply.
        CoreModel.Notifications[id].IsRead = true;
        CoreModel.Quark.SendNotificationRead(new List<int>() { id });
    }

    public void GetClanList(Action<List<ClanShort>> callback)
    {
        _clallbackClanList = callback;
        // Sends the same fixed arguments on every call.
        CoreModel.Quark.SendClanListRequest(0, 20);
    }

    public void GetClanInfo(int clanId, Action<Clan> callback)
    {
        _callbackClanInfo = callback;
        CoreModel.Quark.SendClanInfoRequest(clanId);
    }

    public Model GetCoreModel()
    {
        return CoreModel;
    }

    private void OnDestroy()
    {
        // Mirrors Awake, so the events stop calling into this component after it is destroyed.
        CoreModel.Quark.OnClanListReceived -= OnClanListReceived;
        CoreModel.ExchangeError -= OnExchangeError;
        CoreModel.Quark.OnClanInvite -= OnClanInvite;
        CoreModel.Quark.OnClanUpdate -= OnClanUpdate;
        CoreModel.Quark.OnClanInfoReceived -= OnClanInfoReceived;
    }
}
