/*
 * Turns match and player events from CoreModel into achievement unlocks and increments sent
 * through AchievementsManager. Kill, level-up, room-state and subround events are checked as soon
 * as they arrive. A profile update starts a coroutine that waits for the main menu, then runs the
 * profile checks for money, play time, weapons, kits, premium and headgear. The per-round kill
 * counter is shared by OnKill, which raises it, and OnStateUpdated, which resets it. Handlers are
 * added in Start and removed in OnDestroy.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using System.Collections;

public class AchievementsBehaviour : LegionBehaviour
{
    /// <summary>
    /// Counts kills by the local player since the last Reset room state; CheckHunter reads it.
    /// </summary>
    private int _killsOnRound;
    private MainMenuUiState _uiState;

    private MainMenuUiState UiState
    {
        get
        {
            // Found lazily because the menu state object may not exist yet when an event arrives,
            // or was destroyed with its scene; stays null until one is in the scene.
            return _uiState != null ? _uiState : (_uiState = FindObjectOfType<MainMenuUiState>());
        }
    }

    /// <summary>
    /// Each subscription here has a matching removal in OnDestroy; adding one without the other
    /// leaves a handler attached to the shared CoreModel events after this object is gone.
    /// </summary>
    private void Start()
    {
        CoreModel.QuarkTournament.OnKill += OnKill;
        CoreModel.Quark.LeveledUp += OnLeveledUp;
        CoreModel.Quark.ProfileUpdated += OnProfileUpdated;
        CoreModel.QuarkTournament.StateUpdated += OnStateUpdated;
        CoreModel.QuarkTournament.SubroundFinished += OnSubroundFinished;
        _uiState = FindObjectOfType<MainMenuUiState>();
    }

    private void OnStateUpdated(QuarkRoomState quarkRoomState)
    {
        // Only the Reset state does anything. It restarts the round kill count and runs the battle
        // and win checks.
        if (quarkRoomState == QuarkRoomState.Reset)
        {
            _killsOnRound = 0;

            AchievementsManager.Unlock("ACHIEVEMENT_ID_FIRST_BATTLE", "First Battle");
            CheckFirstWin();
        }
    }

    private void OnSubroundFinished()
    {
        CheckTerminator();
    }

    private void OnProfileUpdated(PlayerProfile playerProfile)
    {
        // Each profile update starts its own wait, so several updates in a row run the whole set
        // of checks several times. After a successful unlock, AchievementsManager returns early on
        // repeats.
        StartCoroutine(WaitForLoadingMenu());
    }

    private IEnumerator WaitForLoadingMenu()
    {
        // Relies on the State enum being ordered so that every loading stage compares below Menu;
        // outside the menu scene there is no state object, and the checks wait for one.
        while (UiState == null || UiState.UiState < MainMenuUiState.UserInterfaceState.MainMenu)
            yield return null;

        CheckGoogleAgent();
        CheckWeapon();
        CheckThirdKit();
        CheckCredits();
        CheckPremium();
        CheckTimeInGame();
        CheckHeadgear();
    }

    private void OnLeveledUp(LevelUp levelUp)
    {
        CheckLevels(levelUp);
    }

    /// <summary>
    /// The first player is the one credited with the kill and the second is the one who died; each
    /// is compared with the local player separately.
    /// </summary>
    private void OnKill(QuarkRoomPlayer quarkRoomPlayer, QuarkRoomPlayer roomPlayer, int weaponId, int killEvent)
    {
        // Ids of 0 or below skip the whole handler, including the death unlock, and never reach
        // GetWeapon.
        if (weaponId < 1)
            return;

        var weapon = CoreModel.StaticGameData.GetWeapon(weaponId);

        // The killer and victim tests are independent, so a kill where both ids equal the local
        // player counts as both a kill and a death.
        if (quarkRoomPlayer.Id == CoreModel.LocalQuarkPlayer.Id)
        {
			// The counter is raised before CheckHunter runs, so the third kill of a round sees
			// exactly 3.
			_killsOnRound++;

            AchievementsManager.Unlock("ACHIEVEMENT_ID_FIRST_BLOOD", "First blood");
            AchievementsManager.Increment("ACHIEVEMENT_ID_JACKPOT", "Jackpot");

            CheckShotgun(weapon);
            CheckGrenades(weapon);
            CheckKnifeKill(weapon);
            CheckHunter();
        }

        if (roomPlayer.Id == CoreModel.LocalQuarkPlayer.Id)
        {
            AchievementsManager.Unlock("ACHIEVEMENT_ID_FIRST_DEATH", "First Death");
        }
    }

    private void CheckGoogleAgent()
    {
        AchievementsManager.Unlock("ACHIEVEMENT_ID_GOOGLE_AGENT", "Google agent");
    }

    private void CheckWeapon()
    {
        // Each owned weapon's static template is looked up and tested for two unlocks.
        foreach (var item in CoreModel.Profile.Weapons.Values)
        {
            var weaponStatic = CoreModel.StaticGameData.GetWeapon(item.Id);

            CheckOnlyTheBest(weaponStatic);
            CheckPremiumWeapon(weaponStatic);
        }
    }

    private void CheckThirdKit()
    {
        //hard code
        if (CoreModel.Profile.KitList.Count >= 3)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_WEAPON_KIT_3", "Weapon Kit: #3");
    }

    private void CheckKnifeKill(WeaponTemplate weapon)
    {
        if (weapon.Slot == WeaponSlot.Melee)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_FIRST_KILL_KNIFE", "First Kill: Knife");
    }

    /// <summary>
    /// Runs when a subround finishes. It unlocks only in TeamSquad logic, and only if the local
    /// player is still active and not wasted.
    /// </summary>
    private void CheckTerminator()
    {
        if (CoreModel.QuarkTournament.GameLogic == QuarkRoomLogic.TeamSquad
            && CoreModel.LocalQuarkPlayer.IsActive
            && !CoreModel.LocalQuarkPlayer.IsWasted)
        {
            AchievementsManager.Unlock("ACHIEVEMENT_ID_TERMINATOR", "Terminator");
        }
    }

    /// <summary>
    /// The thresholds are independent, so one call can unlock several. For example, a jump to level
    /// 7 unlocks Level 2, Level 4, Level 6 and All or nothing together.
    /// </summary>
    private void CheckLevels(LevelUp levelUp)
    {
        if (levelUp.NewLevel >= 5)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_ALL_OR_NOTHING", "All or nothing");

        if (levelUp.NewLevel >= 2)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_LEVEL_2", "Level 2");

        if (levelUp.NewLevel >= 4)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_LEVEL_4", "Level 4");

        if (levelUp.NewLevel >= 6)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_LEVEL_6", "Level 6");

        if (levelUp.NewLevel >= 8)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_LEVEL_8", "Level 8");

        if (levelUp.NewLevel >= 10)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_LEVEL_10", "Level 10");

        if (levelUp.NewLevel >= 12)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_LEVEL_12", "Level 12");

        if (levelUp.NewLevel >= 15)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_LEVEL_15", "Level 15");

        if (levelUp.NewLevel >= 18)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_LEVEL_18", "Level 18");
    }

    private void CheckShotgun(WeaponTemplate weapon)
    {
        if (weapon.Category == WeaponCategory.Shotgun)
        {
            AchievementsManager.Increment("ACHIEVEMENT_ID_BUSTED", "Busted");
        }
    }

    private void CheckGrenades(WeaponTemplate weapon)
    {
        if (weapon.Category == WeaponCategory.Grenade)
        {
            AchievementsManager.Increment("ACHIEVEMENT_ID_GRENADE_MAN", "Grenade man");
        }
    }

    private void CheckHunter()
    {
        // This uses equality, so it fires on the third kill; a fourth kill in the same round
        // passed 3 on the way.
        if (_killsOnRound == 3)
        {
            AchievementsManager.Unlock("ACHIEVEMENT_ID_HUNTER", "Hunter");
        }
    }

    private void CheckOnlyTheBest(WeaponTemplate template)
    {
        // Plain string equality is used, so the model name must match in case as well.
        if (template.ModelName == "AK12" || template.ModelName == "AUG")
            AchievementsManager.Unlock("ACHIEVEMENT_ID_ONLY_THE_BEST", "Only the best");
    }

    private void CheckFirstWin()
    {
        if (CoreModel.QuarkTournament.IsPlayerWinner(CoreModel.LocalQuarkPlayer.Id))
            AchievementsManager.Unlock("ACHIEVEMENT_ID_FIRST_WIN", "First Win");
    }

    private void CheckCredits()
    {
        // The tiers add up. For example, 25000 credits unlocks the 1000, 5000 and 20000 tiers.
        if (CoreModel.Profile.SoftMoney >= 1000)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_CREDITS_1", "1000 Credits");

        if (CoreModel.Profile.SoftMoney >= 5000)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_CREDITS_5", "5000 Credits");

        if (CoreModel.Profile.SoftMoney >= 20000)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_CREDITS_20", "20000 Credits");

        if (CoreModel.Profile.SoftMoney >= 100000)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_CREDITS_100", "100000 Credits");
    }

    private void CheckPremium()
    {
        if (CoreModel.Profile.HavePremium())
            AchievementsManager.Unlock("ACHIEVEMENT_ID_VIP_PERSON", "VIP Person");
    }

    private void CheckTimeInGame()
    {
        // Float division keeps fractions. For example, 10800 seconds gives 3.0 and unlocks 1h and
        // 3h, while 10799 seconds gives about 2.9997 and unlocks only 1h.
        var hors = CoreModel.Profile.Statistics.PlaySeconds / 3600f;

        if (hors >= 1)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_IN_GAME_1", "1h in game");

        if (hors >= 3)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_IN_GAME_3", "3h in game");

        if (hors >= 10)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_IN_GAME_10", "10h in game");
    }

    private void CheckHeadgear()
    {
        if (CoreModel.Profile.HaveHead())
            AchievementsManager.Unlock("ACHIEVEMENT_ID_HEADGEAR", "New equipment: Headgear");
    }

    private void CheckPremiumWeapon(WeaponTemplate template)
    {
        // Both conditions must hold: a Legendary template and a shop offer priced in Hard
        // currency.
        var shopOffer = CoreModel.Shop.GetWeaponOffer(template.Id);

        if (template.Level == WeaponLevel.Legendary && shopOffer.Currency == ShopCurrency.Hard)
            AchievementsManager.Unlock("ACHIEVEMENT_ID_PREMIUM_WEAPON_LEVEL_3", "Premium Weapon: Level 3");
    }

    private void OnDestroy()
    {
        CoreModel.QuarkTournament.OnKill -= OnKill;
        CoreModel.Quark.LeveledUp -= OnLeveledUp;
        CoreModel.Quark.ProfileUpdated -= OnProfileUpdated;
        CoreModel.QuarkTournament.StateUpdated -= OnStateUpdated;
        CoreModel.QuarkTournament.SubroundFinished -= OnSubroundFinished;
    }
}
