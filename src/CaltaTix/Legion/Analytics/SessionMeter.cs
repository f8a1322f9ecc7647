/*
 * Measures play sessions from a single persistent component: a session starts on Awake and on
 * resume, and ends on pause or when the kept instance is destroyed, with its length reported
 * through the analytics facade.
 */
using UnityEngine;

namespace CaltaTix.Legion.Analytics
{
	public class SessionMeter : MonoBehaviour
	{
		private float _beginSessionTimestamp;

		private static SessionMeter _instance;

		private void Awake()
		{
			if (_instance != null)
			{
				Destroy(gameObject);
				return;
			}

			_instance = this;
			DontDestroyOnLoad(this);

			StartSession();
		}

		private void StartSession()
		{
			_beginSessionTimestamp = Time.time;
			LegionAnalytics.LogBeginSession();
		}

		private void OnDestroy()
		{
			if (_instance == this)
			{
				FinishSession();
			}
		}

		private void FinishSession()
		{
			// The cast drops the fraction, so 59.9 seconds of Time.time difference is reported as
			// 59.
			var startSessionDelta = (int)(Time.time - _beginSessionTimestamp);
			LegionAnalytics.LogEndSession(startSessionDelta);
		}

		private void OnApplicationPause(bool pause)
		{
			if (pause)
			{
				LegionAnalytics.LogPause();
				FinishSession();
			}
			else
			{
				StartSession();
			}
		}
	}
}
