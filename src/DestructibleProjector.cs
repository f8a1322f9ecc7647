/*
 * On destruction, spawns DestroyEffect at ParticleSpawnPoint, records it and hides
 * HidePerDestroyObjects. On restoration, destroys the recorded effects and shows those objects
 * again. The effect is skipped when either the prefab or the spawn point is unset.
 */
using System.Collections.Generic;
using UnityEngine;

	
	public class DestructibleProjector : DestructibleBaseBehaviour {
		
		public Transform ParticleSpawnPoint;
		
		public GameObject DestroyEffect;
		
		public List<GameObject> HidePerDestroyObjects;
		
	    private List<GameObject> DestroyEffectsSpawned = new List<GameObject>();

		protected override void OnRestored()
		{
			base.OnRestored();
			RemoveSpawnedEffects();
			StateDestactibleMeshes();
		}

		protected override void OnDestroyed()
		{
			base.OnDestroyed();
			if (DestroyEffect != null && ParticleSpawnPoint != null)
			{
				GameObject fxGo = Instantiate(DestroyEffect, ParticleSpawnPoint.transform.position, ParticleSpawnPoint.transform.rotation) as GameObject;
			    DestroyEffectsSpawned.Add(fxGo);
			}
			StateDestactibleMeshes(false);
			base.OnDestroyed();
		}

		void StateDestactibleMeshes(bool state = true)
		{
			foreach (var obj in HidePerDestroyObjects)
			{
				obj.gameObject.SetActive(state);
			}
		}

	    /// <summary>
	    /// Entries already destroyed elsewhere compare equal to null and are skipped. Clearing the
	    /// list stops repeated destroy-and-restore cycles from piling up entries.
	    /// </summary>
	    void RemoveSpawnedEffects()
	    {
	        if (DestroyEffectsSpawned.Count > 0)
	        {
	            foreach (var p in DestroyEffectsSpawned)
	            {
	                if (p != null)
	                {
	                    Destroy(p.gameObject);
	                }
	            }
                DestroyEffectsSpawned.Clear();
	        }
	    }
	}
