/*
 * Lets the player pick a server gateway from a selection box and switches to it only after
 * confirmation. Awake fills the box with gateway codes from CoreModel and preselects the gateway
 * in use. A changed selection opens a yes/no prompt: yes stores the new gateway and reloads the
 * application, and no puts the box back on its previous index.
 */
using CaltaTix.Legion.Lepton;
using UnityEngine;

namespace CaltaTix.Legion.UI {
    public class ChooseServer : LegionBehaviour {
        public SelectionBox _combobox;
        /// <summary>
        /// Kept in the same order as the box options, so a box index maps straight to a gateway
        /// here.
        /// </summary>
        private Gateway[] _gates;
        private string[] _gatewayNames;
        private int _currentIndex;
        private MainMenuUiMessageBox _messageBox;
        private void Awake() {
            _messageBox = FindObjectOfType<MainMenuUiMessageBox>();
            _gates = CoreModel.Gateways.Array;
            var current = CoreModel.Gateways.Current;
            _gatewayNames = new string[_gates.Length];
            // If no entry equals the current gateway, _currentIndex stays 0 and the first gateway
            // is shown as selected.
            for (int i = 0; i < _gates.Length; i++) {
                var gateway = _gates[i];
                _gatewayNames[i] = gateway.Code;
                if ( gateway == CoreModel.Gateways.Current ) {
                    _currentIndex = i;
                }
            }

            _combobox._options = _gatewayNames;
            _combobox.SetSelectedIndex(_currentIndex);
        }

        public void OnSelectionChanged() {
            var selectedIndex = _combobox.SelectedIndex;
            var gateway = _gates[selectedIndex];
            // Picking the gateway already in use shows no prompt.
            if ( CoreModel.Gateways.Current != gateway ) {
                _messageBox.ShowMessageBoxWithCallbacks(I2.Loc.ScriptLocalization.Get("ReloadGatewayPromptHeader"),I2.Loc.ScriptLocalization.Get("ReloadGatewayPromptDescription"),MainMenuUiMessageBoxType.MessageChoose,OnChange,OnMessageClickNo);
            }
        }

        private void OnMessageClickNo() {
            // Restores the earlier choice so the box again matches the gateway in use.
            _combobox.SetSelectedIndex(_combobox.PreviousSelectedIndex);
        }

        private void OnChange() {
            var selectedIndex = _combobox.SelectedIndex;
            var gateway = _gates[selectedIndex];
            CoreModel.Gateways.PrepareNewGateway(gateway);
            Utilities.ReloadApplication();
        }
    }
}
