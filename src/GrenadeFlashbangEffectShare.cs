/*
 * Computes flashbang strength for a player from how close the grenade appears to the main camera's
 * screen center and how near it is, or zero when it is off-screen.
 */
using UnityEngine;

public class GrenadeFlashbangEffectShare : MonoBehaviour 
{
	private float _effectPower = 5f;
	public float _effectiveDistance = 40f;

	public float GetEffectForce( Transform player )
	{

		float result = 0f;
		if ( IsInVisible() )
		{
			float effect = VisiblyPoint();
			float distance = ( Vector3.Distance( player.transform.position, transform.position ) );

			// Falls linearly from 1 at the grenade to 0 at _effectiveDistance; 10 units away with
			// 40 gives 0.75.
			var distanceStr = 1f - Mathf.Clamp( 1f / _effectiveDistance * distance, 0f, 1f );


			// At point-blank range, a centeredness of 0.5 or more already reaches the full
			// _effectPower.
			result = Mathf.Clamp( effect * 2f * distanceStr, 0f, 1f ) * _effectPower;
		}
		return result;
	}

	private bool IsInVisible()
	{
		var viewportPos = Camera.main.WorldToViewportPoint(transform.position);
		return viewportPos.z > 0 && viewportPos.x > 0 && viewportPos.x < 1f && viewportPos.y > 0 && viewportPos.y < 1f; 
	}


	public float VisiblyPoint()
	{
		Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
		Vector2 screenCenterPos = new Vector2(Screen.width/2f, Screen.height/2f);
		float distanceToCenter = Vector2.Distance(screenPos, screenCenterPos);

		var effectivePower = 1f - distanceToCenter / screenCenterPos.magnitude;

		return effectivePower;
	}
}
