/*
 * Screen for rearranging the battle HUD. Start clones every BattleItem listed on the battle UI
 * prefab's UIModel into _screenBounds, strips their runtime behaviours and attaches a UITemplate
 * overlay to each clone. OnItemSelected and DeselectAllItems recolour those overlays and move a
 * green background onto the selected item's anchors. ReturnBack writes positions, scales and the
 * socle anchors into CoreModel.GameSettings.CustomizeItems before going back to settings. ResetUI
 * restores defaults after a confirmation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Legion.CustomizationUI
{
    public class CustomizeUIController : MainMenuUiPanelBase
    {
        [SerializeField]
        private GameObject _uiBattlePrefab;

        [SerializeField]
        private Transform _screenBounds;

        [SerializeField]
        private UITemplate _template;

        [SerializeField]
        private Image _greenBackground;

        private BattleItem _selectedElement;

        /// <summary>
        /// Keyed by the source prefab item's ID; Dictionary.Add throws if two items share an ID.
        /// </summary>
        private Dictionary<string, BattleItem> _items = new Dictionary<string, BattleItem>();

        private BattleItem[] _cachedItems;

        private MainMenuUiState _mainMenuUiState;

        private MainMenuSceneSideBehaviour _mainMenuSceneSide;

        private RectTransform _greenBgRectTransform;

        private MainMenuUiMessageBox _message;

        public BattleItem[] Items => _cachedItems;

        private void Awake()
        {
            _mainMenuUiState = FindObjectOfType<MainMenuUiState>();
            _mainMenuSceneSide = FindObjectOfType<MainMenuSceneSideBehaviour>();
            _message = FindObjectOfType<MainMenuUiMessageBox>();
            _greenBgRectTransform = _greenBackground.transform as RectTransform;
            _template.gameObject.SetActive(false);
        }

        private void Start()
        {
            _message.ShowMessageBox(ScriptLocalization.Get("Warning", false),
                ScriptLocalization.Get("HintCustomizationUI", false), MainMenuUiMessageBoxType.Message, null, true);

            // The prefab's own items stay untouched; only clones are placed on screen, each
            // activated whatever the source's state.
            List<BattleItem> items = _uiBattlePrefab.GetComponent<UIModel>().Items;
            BattleItem socle = null;
            BattleItem zoneControl = null;
            for (int i = 0; i < items.Count; i++)
            {
                BattleItem item = items[i];
                BattleItem child = Instantiate(item);
                child.gameObject.SetActive(true);

                // The added CanvasGroup stops blocker elements from catching raycasts, so pointer
                // events reach the controls beneath them.
                if (child.Type == CustomizationUIType.BlockerElement)
                {
                    CanvasGroup canvasGroup = child.gameObject.AddComponent<CanvasGroup>();
                    canvasGroup.blocksRaycasts = false;
                }
                if (child.IsSocle)
                {
                    socle = child;
                }
                if (child.IsZoneStickMove)
                {
                    zoneControl = child;
                }

                child.transform.SetParent(_screenBounds, false);
                child.RemoveBehaviours();
                _items.Add(item.ID, child);

                // Each clone gets its own overlay, stretched over it by ResetTransform. Overlay,
                // clone and controller are then linked in both directions for selection and
                // scaling callbacks.
                UITemplate template = Instantiate(_template);
                template.transform.SetParent(child.transform, false);
                template.gameObject.SetActive(true);
                template.ResetTransform();
                child.CustomizeTemplate = template;
                child.CustomizeController = this;
                template.CustomizeItem = child;
            }
            // The socle becomes a child of the zone-stick item so it moves with it; this is
            // skipped unless both were found.
            if (socle != null && zoneControl != null)
            {
                socle.transform.SetParent(zoneControl.transform, false);
            }

            _cachedItems = _items.Values.ToArray();
        }

        /// <summary>
        /// OnEnable runs before Start, so on first activation _items is still empty and nothing is
        /// deselected. The 3D scene root stays hidden while this screen is shown, and OnDisable
        /// restores it.
        /// </summary>
        private void OnEnable()
        {
            DeselectAllItems();
            _mainMenuSceneSide.CurrentSceneSide.SceneRoot.SetActive(false);
        }

        private void OnDisable()
        {
            _mainMenuSceneSide.CurrentSceneSide.SceneRoot.SetActive(true);
        }

        public void OnItemSelected(BattleItem selectedItem)
        {
            _selectedElement = selectedItem;
            // The chosen overlay is marked selected and the others are drawn as blockers. No
            // highlighting happens for ZoneControl items or when a ZoneControl is selected.
            // HighlightBlocker runs after SetSelected, so its colour wins over the normal one.
            foreach (KeyValuePair<string, BattleItem> item in _items)
            {
                item.Value.CustomizeTemplate.SetSelected(item.Value == selectedItem);

                if (item.Value != selectedItem && item.Value.Type != CustomizationUIType.ZoneControl && selectedItem.Type != CustomizationUIType.ZoneControl)
                {
                    item.Value.CustomizeTemplate.HighlightBlocker();
                }
            }

            _greenBackground.enabled = selectedItem.Type != CustomizationUIType.ZoneControl;
            _greenBgRectTransform.anchorMin = selectedItem.ParentRectTransform.anchorMin;
            _greenBgRectTransform.anchorMax = selectedItem.ParentRectTransform.anchorMax;
        }

        public void DeselectAllItems()
        {
            _selectedElement = null;
            foreach (KeyValuePair<string, BattleItem> item in _items)
            {
                item.Value.CustomizeTemplate.SetSelected(false);
            }

            _greenBackground.enabled = false;
        }

        /// <summary>
        /// Creates the settings object on first save, then overwrites or appends entries by item
        /// ID. Items of other types never get an entry.
        /// </summary>
        private void SaveItems()
        {
            CustomizeUISettings settings = CoreModel.GameSettings.CustomizeItems;
            if (settings == null)
            {
                settings = new CustomizeUISettings();
                CoreModel.GameSettings.CustomizeItems = settings;
            }

            BattleItem socle = null;
            foreach (KeyValuePair<string, BattleItem> item in _items)
            {
                // Only InteractibleControl items and the socle are stored.
                if (item.Value.Type != CustomizationUIType.InteractibleControl && !item.Value.IsSocle)
                {
                    continue;
                }
                if (item.Value.IsSocle)
                {
                    socle = item.Value;
                    continue;
                }

                // Packs world x and y with ScaleMultiplier in z: an item at (320, 180) scaled 1.2
                // is saved as (320, 180, 1.2).
                settings[item.Key] =
                    new Vector3(item.Value.transform.position.x, item.Value.transform.position.y, item.Value.ScaleMultiplier);
            }

            RectTransform rect = socle.transform as RectTransform;
            settings.SocleAnchor = new RectAnchor(rect.anchorMin, rect.anchorMax);
        }

        /// <summary>
        /// Only shows a confirmation box; the reset itself runs in OnResetClickOkay when the player
        /// confirms.
        /// </summary>
        public void ResetUI()
        {
            _message.ShowMessageBox(ScriptLocalization.Get("Warning", false),
                ScriptLocalization.Get("YouWantResetCustomUI", false), MainMenuUiMessageBoxType.MessageChoose, OnResetClickOkay, true);
        }

        private void OnResetClickOkay()
        {
            // Each overlay's slider returns to 1 (100%) before its item resets, and then the
            // stored customisation is cleared from the game settings.
            foreach (KeyValuePair<string, BattleItem> item in _items)
            {
                item.Value.CustomizeTemplate.SetScaleValue(1);
                item.Value.Reset();
            }

            CoreModel.GameSettings.ResetCustomizationUI();
        }

        public override void ReturnBack()
        {
            SaveItems();
            _mainMenuUiState.ChangeState(MainMenuUiState.UserInterfaceState.Settings, true);
        }
    }

    /// <summary>
    /// Saved layout kept as a list of ID/position pairs, a shape Unity's serializer can store where
    /// it cannot store a Dictionary.
    /// </summary>
    [Serializable]
    public class CustomizeUISettings
    {
        public RectAnchor SocleAnchor;

        public List<CustomizeUIElement> List = new List<CustomizeUIElement>();

        /// <summary>
        /// Linear search by ID. The getter returns Vector3.zero for an unknown key, which only
        /// ContainsKey tells apart from a stored zero. The setter updates the first matching entry
        /// or appends a new one.
        /// </summary>
        public Vector3 this[string key]
        {
            get
            {
                for (int i = 0; i < List.Count; i++)
                {
                    if (List[i].ID == key)
                    {
                        return List[i].Position;
                    }
                }

                return Vector3.zero;
            }
            set
            {
                for (int i = 0; i < List.Count; i++)
                {
                    if (List[i].ID == key)
                    {
                        List[i].Position = value;
                        return;
                    }
                }

                this.List.Add(new CustomizeUIElement(key, value));
            }
        }

        public bool ContainsKey(string key)
        {
            for (int i = 0; i < List.Count; i++)
            {
                if (List[i].ID == key)
                {
                    return true;
                }
            }

            return false;
        }
    }

    [Serializable]
    public class CustomizeUIElement
    {
        public string ID;
        public Vector3 Position;

        public CustomizeUIElement(string id, Vector3 position)
        {
            ID = id;
            Position = position;
        }
    }

    [Serializable]
    public struct RectAnchor
    {
        public Vector2 Min;
        public Vector2 Max;

        public RectAnchor(Vector2 min, Vector2 max)
        {
            this.Min = min;
            this.Max = max;
        }
    }
}
