/*
 * Shows one armor option in the balance tool as a text label, and keeps its template so a
 * selection handler can read it back.
 */
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.Tools
{
    public class ArmorBalanceElement : MonoBehaviour
    {
        [SerializeField]
        private Text _text;

        public ArmorTemplate Armor { get; private set; }

        public void SetData(ArmorTemplate armor)
        {
            Armor = armor;
            if (armor.Resist == 0)
            {
                _text.text = "No armor";
            }
            else
            {
                _text.text = "Armor " + armor.Resist + "%";
            }
        }
    }
}
