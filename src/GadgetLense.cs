/*
 * Eases the "_fresnelPower" float on the listed lens materials toward 0.85 while zoomed and toward
 * 0.28333333 otherwise, using SmoothDamp with a 0.1 s smoothing time.
 */
using System.Collections.Generic;
using CaltaTix.Legion;
using UnityEngine;

public class GadgetLense : MonoBehaviour
{
  public List<MeshRenderer> _LensMeshRenderers = new List<MeshRenderer>();
  public const float DEFAULT_LENS_FACTOR = 0.85f;
  private bool _isZoom;
  private float _targetLensFactor = DEFAULT_LENS_FACTOR;
  private float _lensFactor = DEFAULT_LENS_FACTOR;
  private float _lensFactorRef;

  private float LensFactor
  {
    get { return _lensFactor; }
    set
    {
      // Materials are written only when the value changes, so until the first change they keep
      // their own value.
      if (this._lensFactor == value)
        return;
      this._lensFactor = value;
      SetLensFactor(this._lensFactor);
    }
  }

  private void Start()
  {
    // In the main menu Reset is skipped, which leaves the target at the zoomed 0.85.
    if (Utilities.IsMainMenu())
      return;
    Reset();
  }

  private void Update()
  {
    // Easing stops once the value is within 0.1 of the target, so the lens settles near the target
    // value.
    if (Mathf.Abs(LensFactor - _targetLensFactor) <= 0.1f)
      return;
    LensFactor = Mathf.SmoothDamp(LensFactor, _targetLensFactor, ref _lensFactorRef, 0.1f);
  }

  public void Reset()
  {
    this._isZoom = false;
    OnZoomEnd();
  }

  public void OnZoomStart()
  {
    this._isZoom = true;
    _targetLensFactor = DEFAULT_LENS_FACTOR;
  }

  public void OnZoomEnd()
  {
    this._isZoom = false;
    _targetLensFactor = 0.28333333f;
  }

  private void SetLensFactor(float factor = 1f)
  {
    for (int index = 0; index < _LensMeshRenderers.Count; ++index)
    {
      Renderer meshRenderer = _LensMeshRenderers[index];
      if (meshRenderer != null)
        meshRenderer.material.SetFloat("_fresnelPower", factor);
    }
  }
}
