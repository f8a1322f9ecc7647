/*
 * Requests the static game config for the given version string through LeptonAccess.Get, which
 * unwraps it into StaticGameConfig.
 */
using System;
using CaltaTix.Legion.Dom;

namespace CaltaTix.Legion.Lepton
{
	public class RemoteConfig
	{
		private LeptonAccess _lepton;

		public RemoteConfig(LeptonAccess lepton)
		{
			_lepton = lepton;
		}

		public void Load(Action<StaticGameConfig> callback, string version, Action<int, string> onError)
		{
			_lepton.Get("/api?version=" + version, callback, onError);
		}
	}
}
