/*
 * Scope or sight attachment that exposes its zoom settings through getters and reacts to the zoom
 * lifecycle. Zoom start hands off to the optional lens, and zoom completion hides HideParts. Zoom
 * end restores the lens and shows those parts again.
 */
using System.Collections.Generic;
using UnityEngine;
using CaltaTix.Legion;

public class WeaponGadgetAimSight : WeaponGadgetBehaviour
{
  public string _zoomScopeName = "L96";
  public Vector3 _SightnAimAmendmentVector3 = Vector3.zero;
  public WeaponZoomType _zoomType;
  /// <summary>
  /// The 5–80 range is enforced only in the Inspector; GetZoomFactor returns the stored value
  /// unchecked.
  /// </summary>
  [Range(5f, 80f)]
  public float _zoomFactor = 25f;
  private WeaponZoomType _defaultWeaponZoomType;
  [Header("Link it if have lense")]
  public GadgetLense GadgetLense;
  public List<GameObject> HideParts;
  private WeaponShooterBehaviour _shooter;
  public Transform AimPositionTransform;

  public float GetZoomFactor()
  {
    return _zoomFactor;
  }

  public Vector3 GetSightnAimAmendment()
  {
    return _SightnAimAmendmentVector3;
  }

  public Transform GetAimPositionTransform()
  {
    return AimPositionTransform;
  }

  public WeaponZoomType GetZoomType()
  {
    return _zoomType;
  }

  public string GetZoomScopeName()
  {
    return _zoomScopeName;
  }

  public void OnZoomCompleted()
  {
    // A null list or null entries are skipped, so an empty setup does nothing.
    if (HideParts == null)
      return;

    foreach (GameObject hidePart in HideParts)
    {
      if (hidePart != null)
        hidePart.SetActive(false);
    }
  }

  public void OnZoomStart()
  {
    if (GadgetLense != null)
      GadgetLense.OnZoomStart();
  }

  public void OnZoomEnd()
  {
    if (GadgetLense != null)
      GadgetLense.OnZoomEnd();
    if (HideParts == null)
      return;

    foreach (GameObject hidePart in HideParts)
    {
      if (hidePart != null)
        hidePart.SetActive(true);
    }
  }
}
