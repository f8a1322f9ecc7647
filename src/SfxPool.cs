/*
 * On each enable it restarts its listed particle systems and, after TimeToLife seconds, returns
 * itself to the FastPool for PoolGameObject; disabling stops that wait, so an inactive object is
 * not returned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SfxPool : MonoBehaviour {

	public float TimeToLife = 1.0f;
	public List<ParticleSystem> Particles;

	public GameObject PoolGameObject;

	void  OnEnable (){
		Reset ();
		StartCoroutine (CleanupObject());		
	}

    void OnDisable()
    {
        StopAllCoroutines();
    }

	void Reset()
	{
		foreach(ParticleSystem child in Particles)
		{
			child.Play();
		}
	}

	public IEnumerator CleanupObject (){
		 yield return new WaitForSeconds(TimeToLife);		 
		 if (!enabled)
			yield break;

		DestroyPoolObject ();
	}

	public void DestroyPoolObject()
	{
		FastPool pool = FastPoolManager.GetPool(PoolGameObject, true);        
        pool.FastDestroy(gameObject);
	}
}
