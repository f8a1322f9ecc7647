/*
 * Keeps a screen-space marker over the ground bomb for a terrorist local player. It moves the
 * marker off screen to (-1000, -1000) when the bomb is behind the camera or the player is on the
 * other team. While BombOnGroundTransform is null, the marker stays where it was.
 */
using UnityEngine;
using CaltaTix.Legion;

public class BombTitle : LegionBehaviour
{
	[SerializeField]
	private RectTransform _rectTransform;
	public Transform BombOnGroundTransform { get; set; }

	#region Start/Destroy

	private void OnStart()
	{
		
	}

	#endregion

	private void Update()
	{
		if(BombOnGroundTransform != null && CoreModel != null)
		{
			var localPlayer = CoreModel.TryGetLocalQuarkPlayer();
			if(localPlayer != null && localPlayer.Team == BombModeControllerBehaviour.TERRORIST_TEAM_ID)
			{
				Vector3 pos = Camera.main.WorldToScreenPoint(BombOnGroundTransform.position);
				// A non-positive z means the point is behind the camera, where the projected x and
				// y are not usable.
				if(pos.z > 0)
				{
					_rectTransform.position = pos;
				}
				else
				{
					_rectTransform.localPosition = new Vector2(-1000, -1000);
				}
			}
			else
			{
				_rectTransform.localPosition = new Vector2(-1000, -1000);
			}
		}
	}
}
