/*
 * Swaps the crouch icon between the down sprite while crouching and the up sprite otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerUiCrouching : MonoBehaviour
{
  [SerializeField]
  private Image _crouchingIcon;

  [SerializeField]
  private Sprite _upSprite;

  [SerializeField]
  private Sprite _downSprite;

  public void SetCrouchingInfo(bool isCrouching)
  {
    _crouchingIcon.sprite = isCrouching ? _downSprite : _upSprite;
  }
}
