/*
 * Loads the project's static game data with a GET, and LeptonAccess unwraps and deserializes it
 * into StaticGameData.
 */
using System;
using CaltaTix.Legion.Dom;

namespace CaltaTix.Legion.Lepton
{
	public class RemoteStaticData
	{
		private LeptonAccess _lepton;

		public RemoteStaticData(LeptonAccess lepton)
		{
			_lepton = lepton;
		}

		public void Load(Action<StaticGameData> callback, Action<int, string> onError)
		{
			_lepton.Get("/api/project", callback, onError);
		}
	}
}
