/*
 * Keeps one hand-held throwable model attached to the grenade spawn point and replaces it whenever
 * the selected grenade changes. OnGrenadeChanged destroys the previous model, loads and parents
 * the new prefab, and caches its WeaponThrowableBehaviour, which GetThrowableBehaviour returns.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.UI;
using UnityEngine;

public class GrenadeHandSpawner : LegionBehaviour {

	public InventoryBehaviour _inventory;
	public Transform _grenadeSpawnPoint;
	public Transform _c4SpawnPoint;

	private WeaponThrowableBehaviour _currentThrowableBehaviour;

	public void OnGrenadeChanged(WeaponTemplate weaponTemplate)
	{
		if (weaponTemplate == null)
			return;

		if (_currentThrowableBehaviour != null)
			Destroy(_currentThrowableBehaviour.gameObject);

		WeaponViewSettings settings = ViewSettings.GetWeaponViewDataById(weaponTemplate.Id);
		var package = settings.LoadHandlsPrefab();
		GameObject spawnedWeapon = null;
		// Detonator-category weapons get no hand model, so the previous model stays removed.
		if (weaponTemplate.Category != WeaponCategory.Detonator)
		{
			spawnedWeapon = Instantiate(package, _grenadeSpawnPoint.transform.position, _grenadeSpawnPoint.transform.rotation) as GameObject;
			if(spawnedWeapon!=null)
				spawnedWeapon.transform.parent = _grenadeSpawnPoint.transform;

		}


		if (spawnedWeapon != null)
		{
			// Reset after parenting so the model sits exactly on the spawn point at unit scale.
			spawnedWeapon.transform.localScale = Vector3.one;
			spawnedWeapon.transform.localPosition = Vector3.zero;
			Utilities.AssignLayer(spawnedWeapon.transform, "Player");
			_currentThrowableBehaviour = spawnedWeapon.GetComponent<WeaponThrowableBehaviour>();
		}
	}

	public WeaponThrowableBehaviour GetThrowableBehaviour()
	{
		return _currentThrowableBehaviour;
	}
}
