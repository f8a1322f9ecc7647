/*
 * Shows or hides the mesh renderers on its own object and its direct children when a gadget
 * changes in the slot chosen by _condition. Awake caches the renderers. OnGadgetChange and
 * OnGadgetRemoved switch them on or off depending on _action and on whether the gadget belongs to
 * the watched slot. OnZoomStateChangerd combines the zoom flag with the last state set by a gadget
 * change.
 */
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;

public class WeaponCustomizationViewAdjuster : MonoBehaviour
{
    public enum ViewCondition
    {
        OnAimGadgetChange,
        OnBattelGadgetChange,
        OnHolderGadgetChange,
        OnCageGadgetChange
    }

    public enum ViewAction
    {
        ShowMesh,
        HideMesh
    }

    [Header("Reason for triigger this action")] public ViewCondition _condition;

    [Header("Action when trigger will be started")] public ViewAction _action;

    GadgetTemplate _gadget;

    public bool _listenRemovedGadgets = true;

    /// <summary>
    /// Holds the renderer on this object and those on direct children only; deeper descendants are
    /// not cached.
    /// </summary>
    List<MeshRenderer> _chachedMeshRenderers = new List<MeshRenderer>();

    /// <summary>
    /// Last visibility chosen by CalculateRenders; zooming can show the renderers only while this
    /// is true.
    /// </summary>
    bool _currentState = true;

    void Awake()
    {
        CacheMeshRenders();
    }
    
    void CacheMeshRenders()
    {
        var mesh = transform.GetComponent<MeshRenderer>();
        if (mesh != null)
        {
            _chachedMeshRenderers.Add(mesh);
        }

        foreach (Transform child in transform)
        {
            StateMeshRenders(child);

            var childMesh = child.gameObject.GetComponent<MeshRenderer>();
            if (childMesh != null)
            {
                _chachedMeshRenderers.Add(childMesh);
            }
        }
    }

    public void OnGadgetChange(GadgetTemplate gadget)
    {
        _gadget = gadget;
        CalculateRenders();
    }

    void CalculateRenders(bool skipGadgetCheck = false)
    {
        // A null gadget skips the slot check. A gadget for another slot returns early and leaves
        // the renderers and _currentState unchanged.
        if (_gadget != null && !skipGadgetCheck)
        {
            bool valid = false;
            switch (_condition)
            {
                case ViewCondition.OnAimGadgetChange:
                    valid = _gadget.Slot == GadgetSlot.Sight;
                    break;
                
                case ViewCondition.OnBattelGadgetChange:
                    valid = _gadget.Slot == GadgetSlot.Muzzle;
                    break;
                
                case ViewCondition.OnHolderGadgetChange:
                    valid = _gadget.Slot == GadgetSlot.Grip;
                    break;
                
                case ViewCondition.OnCageGadgetChange:
                    valid = _gadget.Slot == GadgetSlot.Cage;
                    break;
            }

            if (!valid)
            {
                return;
            }
        }

        // ShowMesh always shows. HideMesh hides only for a real gadget: a stub or a template
        // without a prefab keeps the mesh visible, while a null gadget hides it.
        var state = _action == ViewAction.ShowMesh || (_gadget != null && (_gadget.Prefab == null || _gadget.IsEmptyStub));
        
        StateMeshRenders(state);

        _currentState = state;
    }

    public void OnZoomStateChangerd(bool zoom)
    {
        // Renderers stay on only while zoomed and while the last gadget state was visible.
        StateMeshRenders(zoom && _currentState);
    }

    public void OnGadgetRemoved(GadgetTemplate gadget)
    {
        if (!_listenRemovedGadgets)
        {
            return;
        }

        if (gadget != null)
        {
            bool valid = false;
            switch (_condition)
            {
                case ViewCondition.OnAimGadgetChange:
                    valid = gadget.Slot == GadgetSlot.Sight;
                    break;
                
                case ViewCondition.OnBattelGadgetChange:
                    valid = gadget.Slot == GadgetSlot.Muzzle;
                    break;
                
                case ViewCondition.OnHolderGadgetChange:
                    valid = gadget.Slot == GadgetSlot.Grip;
                    break;
                
                case ViewCondition.OnCageGadgetChange:
                    valid = gadget.Slot == GadgetSlot.Cage;
                    break;
            }

            if (!valid)
            {
                return;
            }
        }
        
        // Removal inverts the action, so a ShowMesh adjuster hides its meshes and a HideMesh one
        // shows them. _currentState is not updated here.
        var state = _action == ViewAction.ShowMesh ? true : false;
        
        StateMeshRenders(!state);
    }

    void StateMeshRenders(bool state = true)
    {
        foreach (var meshRenderer in _chachedMeshRenderers)
        {
            if (meshRenderer != null)
            {
                meshRenderer.enabled = state;
            }
        }
    }
}
