/*
 * Base for weapon attachments. On Awake it gathers the renderers on this object and all its
 * descendants; these later drive visibility toggling and an "_InvFactor" material switch. Setup
 * records the weapon the attachment is mounted on, and subclasses override the empty install,
 * removal and optimization hooks.
 */
using System.Collections.Generic;
using UnityEngine;
using CaltaTix.Legion.Dom;

public class WeaponGadgetBehaviour : MonoBehaviour
{
  [HideInInspector]
  public GameObject _weaponGameObject;
  [HideInInspector]
  public WeaponBehaviour _weapon;
  [HideInInspector]
  public GadgetTemplate _gadgetReference;
  [SerializeField]
  public List<ItemSkill> _skillList = new List<ItemSkill>();
  private List<Renderer> _renderers = new List<Renderer>();

  protected virtual void Awake()
  {
    GenerateRendererList();
  }

  private void GenerateRendererList()
  {
    // Rebuilding clears the old list so that repeated calls don't duplicate entries.
    if (_renderers != null)
    {
      _renderers.Clear();
    }
    else
    {
      _renderers = new List<Renderer>();
    }

    Renderer component = transform.GetComponent<Renderer>();    if (_renderers != null)
    {
      _renderers.Add(component);
    }
    FindRendersList(transform);
  }

  /// <summary>
  /// Depth-first recursion over every child, adding each renderer found.
  /// </summary>
  private void FindRendersList(Transform rootTransform)
  {
    foreach (Transform rootTransform1 in rootTransform)
    {
      Renderer component = rootTransform1.gameObject.GetComponent<Renderer>();
      if (component != null)
      {
        _renderers.Add(component);
      }
      FindRendersList(rootTransform1);
    }
  }

  public void Setup(GameObject weaponGameObject, WeaponBehaviour weapon, GadgetTemplate gadget)
  {
    _weaponGameObject = weaponGameObject;
    _weapon = weapon;
    _gadgetReference = gadget;
  }

  public virtual void OptimizeGadget()
  {
  }

  public virtual void OnGadgetInstold()
  {
  }

  public virtual void OnGadgetRemoved()
  {
  }

  public void StateRenders(bool state)
  {
    foreach (Renderer renderer in _renderers)
    {
      if (renderer != null)
        renderer.enabled = state;
    }
  }

  /// <summary>
  /// Sets _InvFactor to 1 or 0 on every material of every collected renderer; Renderer.materials
  /// yields this renderer's own material instances.
  /// </summary>
  public void EnableInvincibleEffect(bool state)
  {
    foreach (Renderer renderer in _renderers)
    {
      if (renderer != null)
      {
        foreach (Material material in renderer.materials)
        {
          if (material != null)
            material.SetFloat("_InvFactor", (state ? 1 : 0));
        }
      }
    }
  }

  public bool AnySkills()
  {
    return _skillList.Count > 0;
  }
}
