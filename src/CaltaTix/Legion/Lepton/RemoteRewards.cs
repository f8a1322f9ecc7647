/*
 * Loads the reward list with a GET, and LeptonAccess deserializes the response's data field into a
 * List<Reward>.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion.Dom;

namespace CaltaTix.Legion.Lepton
{
	public class RemoteRewards
	{
		private LeptonAccess _lepton;

		public RemoteRewards(LeptonAccess lepton)
		{
			_lepton = lepton;
		}

		public void Load(Action<List<Reward>> callback, Action<int, string> onError)
		{
			_lepton.Get("/api/reward", callback, onError);
		}
	}
}
