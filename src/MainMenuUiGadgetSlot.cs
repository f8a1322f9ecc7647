/*
 * Shows the icon of the gadget mounted on a weapon in this slot. The slot enum's integer value is
 * used as the index into the weapon's gadget list. That gadget's template sprite is used, or the
 * default sprite when no template is found. Camo slots leave the image untouched.
 */
using UnityEngine;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine.UI;

public class MainMenuUiGadgetSlot : LegionBehaviour
{
    public Sprite _defaulImage;
    public Image _currentGadgetImage;
    public GadgetSlot _gadgetSlot;

    public void UpdateSlot(WeaponProfile weaponProfile)
    {
        if(weaponProfile == null)
        {
            return;
        }

        // If the list is shorter than the slot index, the loop never matches and the current image
        // stays. For example, slot value 2 with four gadgets reads Gatgets[2].
        for (int i = 0; i < weaponProfile.Gatgets.Count; i++)
        {
            var gatgetValue = weaponProfile.Gatgets[i];

            if (i == (int)_gadgetSlot)
            {
                if (_gadgetSlot == GadgetSlot.Camo)
                {

                }
                else
                {
                    var gadgetTemplate = CoreModel.StaticGameData.GetGadget(gatgetValue);
                    _currentGadgetImage.sprite = (gadgetTemplate == null || weaponProfile == null)
                        ? _defaulImage : gadgetTemplate.ViewSettings.Sprite;
                }

                break;
            }
        }
    }
}
