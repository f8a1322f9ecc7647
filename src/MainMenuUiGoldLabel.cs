/*
 * Every frame, shows the first-payment bonus multiplier as "x" plus its value, but only for users
 * whose profile reports no payments. A null profile counts as no payments, so the label stays
 * visible.
 */
using UnityEngine;
using CaltaTix.Legion;
using UnityEngine.UI;

public class MainMenuUiGoldLabel : LegionBehaviour
{
    public Text _bonusText;

    void Update()
    {
        bool isUserPayment = CoreModel.Profile != null && CoreModel.Profile.IsAnyPaymentsHave();

        _bonusText.gameObject.SetActive(!isUserPayment);
        // The text is written only when GameConfig exists. Otherwise the label is shown with
        // whatever text it had before.
        if (!isUserPayment && CoreModel.GameConfig != null)
        {
            _bonusText.text = "<size=11>x</size>" + CoreModel.GameConfig.Project.UserFirstPaymentMultiplayer.ToString();
        }
    }
}
