/*
 * Fills the death screen with details about the killer. SetInfo writes the player ID, name with
 * clan, localized weapon name, colour and icon, and up to three gadget icons. It also keeps the
 * killer's NetworkPlayer, which Update reads every frame while the behaviour is enabled to refresh
 * the health and armor labels.
 */
using UnityEngine;
using UnityEngine.UI;
using CaltaTix.Legion.Quark;
using I2.Loc;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion;
using CaltaTix.Legion.UI;

public class DeathUiBehaviour : LegionBehaviour
{
    public Sprite NoGadgetSprite;
    public GameObject ArmorGameObject;

    public Text HealthLabelText;
    public Text ArmorLabelText;
    public Text KillerNameText;
    public Text SecondMessageText;
    public Text _playerId;

    public Text WeaponNameText;
    public Image WeaponIconImage;

    public Image Unlock1;
    public Image Unlock2;
    public Image Unlock3;

    private NetworkPlayer _currentKiller;

    public void SetInfo(NetworkPlayer networkPlayer, QuarkRoomPlayer player, WeaponTemplate weapon, int[] gadgetsList = null)
    {
        _currentKiller = networkPlayer;
        _playerId.text = "<color=white>ID: </color>" + UiResources.CreatePlayerIdString(player.Id, CoreModel);

        KillerNameText.text = player.NameWithClan;

        string weaponName = string.Empty;
        Sprite weaponSprite = null;

        // View data is looked up only when a weapon is given. With no weapon, the name stays
        // empty, the icon is null and the name colour keeps its previous value.
        WeaponViewSettings weaponViewData = weapon != null ? ViewSettings.GetWeaponViewDataById(weapon.Id) : null;
        if (weapon != null)
        {
            weaponName = ScriptLocalization.Get("Weapons/WeaponName" + weapon.Name, false);
            weaponSprite = weaponViewData.WeaponShopSprite;
            WeaponNameText.color = CaltaTix.Legion.Utilities.GetWeaponColor(CoreModel, weapon.Id);
        }

        WeaponNameText.text = weaponName;
        WeaponIconImage.sprite = weaponSprite;

        // All three slots return to the placeholder first, so icons from an earlier SetInfo call
        // do not linger when the new list is shorter or null.
        Unlock1.sprite = NoGadgetSprite;
        Unlock2.sprite = NoGadgetSprite;
        Unlock3.sprite = NoGadgetSprite;

        if (gadgetsList == null)
        {
            return;
        }

        // The index picks the slot, and entries past the third are ignored. A null gadget keeps
        // the placeholder. A two-element list fills slots one and two and leaves slot three on the
        // placeholder.
        for (int i = 0; i < gadgetsList.Length; i++)
        {
            GadgetTemplate gadget = CoreModel.StaticGameData.GetGadget(gadgetsList[i]);
            Sprite gadgetSprite = NoGadgetSprite;
            if (gadget != null)
            {
                gadgetSprite = gadget.ViewSettings.Sprite;
            }

            switch (i)
            {
            case 0:
                Unlock1.sprite = gadgetSprite;
                break;
            case 1:
                Unlock2.sprite = gadgetSprite;
                break;
            case 2:
                Unlock3.sprite = gadgetSprite;
                break;
            default:
                break;
            }
        }
    }

    private void UpdateHealthInfo()
    {
        if (_currentKiller == null)
        {
            return;
        }

        // Negative health shows as "---", while zero is shown as 0.
        string healthValue = "---";
        if (_currentKiller.Health >= 0)
        {
            healthValue = _currentKiller.Health.ToString();
        }

        HealthLabelText.text = healthValue;
    }

    private void UpdateArmorInfo()
    {
        if (_currentKiller == null)
        {
            return;
        }

        string armorValue = "---";
        // Unlike health, zero armor counts as none: the label shows "---" and the armor icon
        // object is hidden.
        if (_currentKiller.Armor > 0)
        {
            armorValue = _currentKiller.Armor.ToString();
        }

        ArmorGameObject.SetActive(_currentKiller.Armor > 0);

        ArmorLabelText.text = armorValue;
    }

    private void Update()
    {
        UpdateHealthInfo();
        UpdateArmorInfo();
    }
}
