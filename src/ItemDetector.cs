/*
 * Tracks the dropped weapon the player is standing near and picks it up on request. A trigger
 * contact with a "DroppedItem" collider selects the weapon, and LateUpdate deselects it beyond
 * _deselectDistance. PickUp asks the Quark service to pick the weapon by its DropHash and removes
 * the dropped object. The weapon is equipped only when Quark later raises EquipWeapon.
 */
using System;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;

public class ItemDetector : LegionBehaviour
{
    private const string DROPPED_ITEM = "DroppedItem";
    /// <summary>
    /// Measured between the item's and this object's positions. Example: at the default of 1.8, an
    /// item 2 units away is deselected.
    /// </summary>
    public float _deselectDistance = 1.8f;

    private MSPFps _fps;
    private DroppedWeapon _detectedItem;

    public bool IsAnyItemDetected
    {
        get
        {
            return _detectedItem != null;
        }
    }

    public DroppedWeapon RecentlyFoundWeapon
    {
        get
        {
            return _detectedItem;
        }
    }


    void Awake()
    {
        _fps = GetComponent<MSPFps>();

        // Unsubscribed in OnDestroy so the event does not keep calling a destroyed detector.
        CoreModel.Quark.EquipWeapon += EquipPicked;
    }

    /// <summary>
    /// Throws if nothing is detected, so callers should check IsAnyItemDetected first. It returns
    /// silently, keeping the selection, when MSPFps forbids pickups.
    /// </summary>
    public void PickUp()
    {
        if (_detectedItem == null)
        {
            throw new InvalidOperationException("No weapon detected");
        }
        if (!_fps.CanPickUpItem)
        {
            return;
        }
        CoreModel.Quark.PickWeapon(_detectedItem.DropHash);
        _detectedItem.DestroyItem();
        _detectedItem = null;
    }

    private void EquipPicked(WeaponProfile profile)
    {
        _fps.PickUpItem(profile);
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.tag == DROPPED_ITEM)
        {
            // A later contact replaces the current selection, so only the most recent item is
            // tracked.
            _detectedItem = collider.GetComponent<DroppedWeapon>();
        }
    }

    void LateUpdate()
    {
        if (_detectedItem != null)
        {
            var itemPos = _detectedItem.transform.position;
            var pos = transform.position;
            if ((itemPos - pos).magnitude > _deselectDistance)
            {
                _detectedItem = null;
            }
        }
    }

    void OnDestroy()
    {
        CoreModel.Quark.EquipWeapon -= EquipPicked;
    }

}
