/*
 * Puts a preview model into its pose by setting the PreviewPose animator bool; _animator is
 * assigned in the inspector.
 */
using UnityEngine;

public class WeaponCustomizationPose : MonoBehaviour {

  #region Const fields
  public const string   PREVIEW_POSE_ANIMATION        = "PreviewPose";
  #endregion

  #region Public fields
  public Animator     _animator                       = null;

  #endregion

  #region Public methods

  public void SetPose() {
    _animator.SetBool( PREVIEW_POSE_ANIMATION, true );
  }
  #endregion
}
