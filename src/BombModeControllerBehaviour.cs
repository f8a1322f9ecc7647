/*
 * Runs the bomb game mode on this client: after Inject, it builds plant zones at the spawn
 * system's set points, spawns a ground bomb and reacts to trigger events from both. Trigger
 * handlers only start actions. The Start methods raise OnSendQuarkMessage, and the matching Finish
 * methods run when HandleQuarkBombEvent gets the action back, so bomb state changes only on that
 * round trip. Shared state is BombOnGround, the bomb object in the world, and BombHolder, the
 * player carrying it. Inject must come before the component is enabled, or OnEnable turns it off
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using CaltaTix.Legion;
using CaltaTix.Legion.Gameplay;
using CaltaTix.Legion.Quark;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof (QuarkHandlerBehaviour))]
public class BombModeControllerBehaviour : LegionBehaviour
{
	/// <summary>
	/// Team ids compared with QuarkRoomPlayer.Team here and in BombRadarItem and BombTitle to
	/// decide who may pick up, plant, diffuse or see the bomb.
	/// </summary>
	public const int TERRORIST_TEAM_ID = 0;
	public const int COUNTERS_TEAM_ID = 1;

	/// <summary>
	/// IsConsistent needs both references set and all three timers above zero, so a BombTimerSec of
	/// 0 makes IsInjected false.
	/// </summary>
	public class InjectionPack
	{
		public PW_SpawnSystem PW_SpawnSystem { get; set; }
		public QuarkHandlerBehaviour QuarkHandlerBehaviour { get; set; }
		public int BombTimerSec { get; set; }
		public int BombSetTimerSec { get; set; }
		public int BombDiffuseTimerSec { get; set; }

		public bool IsConsistent
		{
			get { return PW_SpawnSystem != null && QuarkHandlerBehaviour != null && BombTimerSec > 0 && BombSetTimerSec > 0 && BombDiffuseTimerSec > 0; }
		}
	}

	[SerializeField] private GameObject _explosion;
	[SerializeField] private GameObject _explosionLowQuality;
	[SerializeField] private float _explosionLifeTime;

	[SerializeField] private AudioClip _bombPickSound;
	[SerializeField] private AudioClip _bombPlantSound;
	[SerializeField] private AudioClip _bombDiffuseSound;
	[SerializeField] private AudioClip _bombExplodeSound;

	/// <summary>
	/// Raised by the Start methods with the action and a set-point index, or -1 when no set point
	/// applies. It is invoked without a null check, so a handler must be attached before any player
	/// reaches a bomb or set point.
	/// </summary>
	public event Action<BombActionType, int> OnSendQuarkMessage;

	/// <summary>
	/// Set after the first successful setup so set-point zones are built once; later setups only
	/// clean and respawn the bomb.
	/// </summary>
	private bool _isSetuped;

	/// <summary>
	/// CalculateDamage uses these as a hard cutoff: full _damage inside the radius, nothing beyond
	/// it, no falloff.
	/// </summary>
	private float _damageRadius = 20;
	private float _damage = 200;


	private InjectionPack _injections
	{
		get;
		set;
	}

	public void Inject(InjectionPack pack)
	{
		_injections = pack;
	}

	public bool IsInjected
	{
		get { return _injections != null && _injections.IsConsistent; }
	}

	public BombOnGroundBehaviour BombOnGround { get; set; }
	public NetworkPlayer BombHolder { get; set; }
	public List<ColliderControl> SetPoints { get; set; }

	/// <summary>
	/// Reads through _injections, so any use before Inject throws.
	/// </summary>
	protected PW_SpawnSystem PW_SpawnSystem
	{
		get { return _injections.PW_SpawnSystem; }
	}

	/// <summary>
	/// False while a diffuse or explosion is being handled and true once it has finished.
	/// </summary>
	public bool IsReadyForRestart
	{
		get;
		set;
	}

	private void OnEnable()
	{
		if(!IsInjected)
		{
			Debug.LogError("BombModeControllerBehaviour.OnEnable() while not IsInjected");
			enabled = false;
		}
	}

	private void OnDisable()
	{
		Clean();
	}

	/// <summary>
	/// Returns false only when the spawn system gives no set-point list, leaving _isSetuped false
	/// so a later call tries again. Otherwise it spawns the bomb, shows the start message for the
	/// local player's team and flags the HUD as bomb mode.
	/// </summary>
	public bool TrySetupBombMode()
	{
		if(!_isSetuped)
		{
			var list = PW_SpawnSystem.GetBombSetPoints();
			if(list == null)
			{
				return false;
			}
			// SetPoints keeps the spawn system's order. The index of a zone in this list is what
			// PlantBombStart sends and PlantBombFinish looks up, so every client must build it in
			// the same order.
			SetPoints = new List<ColliderControl>();
			foreach(var gameObject in list)
			{
				GameObject setPointPrefab = PrefabService.LoadPrefab("BombMode/SetPoint");
				Vector3 setPointPosistion = gameObject.transform.position.GetGroundedPoint();
				var t = (GameObject) Instantiate(setPointPrefab, setPointPosistion, Quaternion.identity, gameObject.transform);
				ColliderControl control = t.GetComponent<ColliderControl>();
				control.OnEnter += SetPoint_OnEnter;
				control.OnExit += SetPoint_OnExit;
				SetPoints.Add(control);
			}
			SpawnBomb();
			if(PW_SpawnSystem.BombSignsRoot != null)
			{
				PW_SpawnSystem.BombSignsRoot.SetActive(true);
			}
			_isSetuped = true;
		}
		else
		{
			Clean();
			SpawnBomb();
		}
		if(Utilities.CurrentPlayer != null)
		{
			if(CoreModel.LocalQuarkPlayer.Team == TERRORIST_TEAM_ID)
			{
				Utilities.CurrentPlayer.DisplayMessage(I2.Loc.ScriptLocalization.Get("BombTerroristStartMessage"));
			}

			else
			{
				Utilities.CurrentPlayer.DisplayMessage(I2.Loc.ScriptLocalization.Get("BombCountersStartMessage"));
			}
		}
		Utilities.CurrentPlayer.MspFps.PlayerInterfaceController.CanvasTitleController.IsBombMode = true;
		return true;
	}

	/// <summary>
	/// Removes the ground bomb, releases the holder and clears the local player's messages and
	/// bomb. The set-point zones are kept.
	/// </summary>
	public void Clean()
	{
		DestroyBombOnGround();
		CleanBombHolder();
		if(Utilities.CurrentPlayer != null)
		{
			Utilities.CurrentPlayer.ClearMessages();
			Utilities.CurrentPlayer.RemoveBomb();
		}

	}

	public void SpawnBomb()
	{
		GameObject spawnPoint = PW_SpawnSystem.GetBombSpawnPoint();
		SpawnBomb(spawnPoint.transform.position, BombState.Droped);
	}

	/// <summary>
	/// Overwrites BombOnGround without destroying the previous one, so callers clear it first, as
	/// DropBomb and Clean do. The state is set before this class subscribes to the bomb.
	/// </summary>
	public void SpawnBomb(Vector3 spawnPosition, BombState bombState)
	{
		GameObject bombPrefab = PrefabService.LoadPrefab("BombMode/Bomb_ground");
		Vector3 postion = spawnPosition.GetGroundedPoint();
		GameObject bombObject = (GameObject) Instantiate(bombPrefab, postion, Quaternion.identity);
		BombOnGround = bombObject.GetComponent<BombOnGroundBehaviour>();
		BombOnGround.BombState = bombState;
		BombOnGround.OnEnter += BombGround_OnEnter;
		BombOnGround.OnExit += BombOnGround_OnExit;

		Utilities.CurrentPlayer.MspFps.PlayerInterfaceController.CanvasTitleController.BombOnGroundTransform = BombOnGround.transform;
	}

	#region Plant/Diffuse

	/// <summary>
	/// The collider's root must carry the NetworkPlayer. Only the locally owned, living carrier
	/// gets the plant action, bound to this zone's index in SetPoints.
	/// </summary>
	private void SetPoint_OnEnter(LegionBehaviour owner, Collider other)
	{
		Transform root = other.transform.root;
		NetworkPlayer player = root.gameObject.GetComponent<NetworkPlayer>();
		int setPointInd = SetPoints.IndexOf(owner.GetComponent<ColliderControl>());
		if (player != null && player.HasBomb && player.NetworkView.isMine && !player.IsDead())
		{
			player.EnableBombPlan(PlantBombStart, setPointInd);
		}
	}

	private void SetPoint_OnExit(ColliderControl owner, Collider other)
	{
		Transform root = other.transform.root;
		NetworkPlayer player = root.gameObject.GetComponent<NetworkPlayer>();
		if (player != null && player.HasBomb && player.NetworkView.isMine && !player.IsDead())
		{
			player.DisableBombPlant();
		}
	}

	/// <summary>
	/// A dropped bomb is picked up by a terrorist as soon as they touch it, with no extra input. A
	/// planted bomb only offers the diffuse action to a counter.
	/// </summary>
	private void BombGround_OnEnter(LegionBehaviour owner, Collider other)
	{
		Transform root = other.transform.root;
		NetworkPlayer player = root.gameObject.GetComponent<NetworkPlayer>();
		if (player != null && player.NetworkView.isMine && !player.IsDead())
		{
			switch (BombOnGround.BombState)
			{
				case BombState.Droped:
					if (CoreModel.LocalQuarkPlayer.Team == TERRORIST_TEAM_ID)
					{
						PickBombStart();
					}
					break;

				case BombState.Planted:
					if (CoreModel.LocalQuarkPlayer.Team == COUNTERS_TEAM_ID)
					{
						player.EnableBombDiffuse(DiffuseBombStart);
					}
					break;
			}
		}
	}

	private void BombOnGround_OnExit(ColliderControl owner, Collider other)
	{
		Transform root = other.transform.root;
		NetworkPlayer player = root.gameObject.GetComponent<NetworkPlayer>();
		if (player != null && BombOnGround.BombState == BombState.Planted && player.NetworkView.isMine && !player.IsDead())
		{
			player.DisableBombDiffuse();
		}
	}

	#endregion

	/// <summary>
	/// Called when the holder drops the bomb and for RespawnBomb: it removes the current bomb,
	/// releases the holder and spawns a dropped bomb at the position.
	/// </summary>
	public void DropBomb(Vector3 position)
	{
		DestroyBombOnGround();
		CleanBombHolder();
		SpawnBomb(position, BombState.Droped);
	}

	/// <summary>
	/// Handlers are removed before destruction so a dying bomb can't raise pickups. Destroy waits
	/// until the end of the frame, while DestroyImmediate removes the bomb at once. BombOnGround
	/// keeps its reference, but once destroyed it compares equal to null, so later calls skip.
	/// </summary>
	public void DestroyBombOnGround(bool immediate = false)
	{
		if(BombOnGround != null)
		{
			BombOnGround.OnEnter -= BombGround_OnEnter;
			BombOnGround.OnExit -= BombOnGround_OnExit;
			if(immediate)
			{
				DestroyImmediate(BombOnGround.gameObject);
			}
			else
			{
				Destroy(BombOnGround.gameObject);
			}
			if(Utilities.CurrentPlayer != null && Utilities.CurrentPlayer.MspFps != null && Utilities.CurrentPlayer.MspFps.PlayerInterfaceController)
				Utilities.CurrentPlayer.MspFps.PlayerInterfaceController.CanvasTitleController.BombOnGroundTransform = null;
		}
	}

	/// <summary>
	/// Unsubscribes from the holder's drop event before clearing it, so a later drop by that player
	/// no longer respawns the bomb.
	/// </summary>
	public void CleanBombHolder()
	{
		if(BombHolder != null)
		{
			BombHolder.OnDropBomb -= PlayerOnDropBomb;
			BombHolder.RemoveBomb();
			BombHolder = null;
		}
	}

	private void OnDestroy()
	{
		if(SetPoints != null)
		{
			SetPoints.ForEach(s => { s.OnEnter -= SetPoint_OnEnter; });
		}
		DestroyBombOnGround();
	}

	#region To RPC senders

	/// <summary>
	/// Each sends -1 when no set point applies; the receiving side reads the index only for
	/// PlantBomb.
	/// </summary>
	public void PickBombStart()
	{
		OnSendQuarkMessage.Invoke(BombActionType.PickBomb, -1);
	}

	public void PlantBombStart(NetworkPlayer player, int setPointInd)
	{
		OnSendQuarkMessage.Invoke(BombActionType.PlantBomb, setPointInd);
	}

	public void DiffuseBombStart(NetworkPlayer player)
	{
		OnSendQuarkMessage.Invoke(BombActionType.DiffuseBomb, -1);
	}

	#endregion

	#region From RPC receivers

	/// <summary>
	/// Resolves quark id to room player, then to a NetworkPlayer via its Photon id. It sends the
	/// PickBomb RPC to everyone, records the holder and listens for that player's drop, which
	/// respawns the bomb through DropBomb. An unknown id is logged and changes nothing.
	/// </summary>
	public void PickBombFinish(int quarkPlayerId)
	{
		QuarkRoomPlayer roomPlayer = _injections.QuarkHandlerBehaviour.CurrentTournament.GetRoomPlayer(quarkPlayerId);
		if(roomPlayer == null)
		{
			Debug.LogError("BombModeControllerBehaviour.PickBombFinish(): QuarkPlayer with id=" + quarkPlayerId + " is null.");
			return;
		}
		NetworkPlayer netPlayer = NetworkPlayer.Find(roomPlayer.PhotonId);
		PhotonNetwork.RPC(netPlayer.NetworkView, "PickBomb", PhotonTargets.All, false);
		BombHolder = netPlayer;
		netPlayer.OnDropBomb += PlayerOnDropBomb;
		DestroyBombOnGround();
		PW_AudioSys.instance.Play(_bombPickSound, netPlayer.transform, PW_AudioSys.instance.GetEffectsVolume(), 1f, true);
	}

	private void PlayerOnDropBomb(Vector3 position)
	{
		DropBomb(position);
	}

	/// <summary>
	/// Spawns a planted bomb at the zone with this index and starts the countdown of secs on the
	/// local player, not on the planter. It then releases the holder.
	/// </summary>
	public void PlantBombFinish(int setPointIndex, float secs)
	{
		Vector3 position = SetPoints[setPointIndex].transform.position;

		QuarkRoomPlayer plantPlayer = CoreModel.LocalQuarkPlayer;
		NetworkPlayer netPlayer = NetworkPlayer.Find(plantPlayer.PhotonId);
		SpawnBomb(position, BombState.Planted);
		netPlayer.DisplayMessage(I2.Loc.ScriptLocalization.Get("BombPlanted"));
		netPlayer.StartBombTimer(secs);
		BombHolder.RemoveBomb();
		BombHolder = null;
		PW_AudioSys.instance.Play(_bombPlantSound, Utilities.CurrentPlayer.transform, PW_AudioSys.instance.GetEffectsVolume(), 1f, true);
	}

	/// <summary>
	/// The state is set before destruction so OnBombStateChanged listeners such as BombRadarItem
	/// see Diffused.
	/// </summary>
	public void DiffuseBombFinish()
	{
		IsReadyForRestart = false;
		BombOnGround.BombState = BombState.Diffused;
		DestroyBombOnGround();
		Utilities.CurrentPlayer.DisplayMessage(I2.Loc.ScriptLocalization.Get("BombDiffused"));
		Utilities.CurrentPlayer.ClearBombTimer();
		IsReadyForRestart = true;
	}

	/// <summary>
	/// Every graphics level plays the same _explosion prefab. The order matters: the coroutine
	/// places the explosion and DamagePlayer measures distance from BombOnGround, and both must run
	/// before DestroyBombOnGround removes it.
	/// </summary>
	public void ExplodeBombFinish()
	{
		IsReadyForRestart = false;
		BombOnGround.BombState = BombState.Exploded;
		switch (CoreModel.GameSettings.GraphicsLevel)
		{
			case GraphicsQualityLevel.Good:
				StartCoroutine(PlayExplosion(_explosion));
				break;
			case GraphicsQualityLevel.Average:
				StartCoroutine(PlayExplosion(_explosion));
				break;
			case GraphicsQualityLevel.Fast:
				StartCoroutine(PlayExplosion(_explosion));
				break;
			case GraphicsQualityLevel.Fastest:
				StartCoroutine(PlayExplosion(_explosion));
				break;
		}
		
		DamagePlayer();
		DestroyBombOnGround();
		Utilities.CurrentPlayer.DisplayMessage(I2.Loc.ScriptLocalization.Get("BombExploded"));
		Utilities.CurrentPlayer.ClearBombTimer();
		IsReadyForRestart = true;
	}

	/// <summary>
	/// Each client damages only its own local player. Distance is taken from the MspFps transform,
	/// while the hit direction uses the player's root transform.
	/// </summary>
	private void DamagePlayer()
	{
		NetworkPlayer player = Utilities.CurrentPlayer;
		int damage = (int) CalculateDamage(player.MspFps.transform);
		Vector3 direction = player.transform.position - BombOnGround.transform.position;
		player.OnHit(-1, damage, player.transform, BombOnGround.transform.position, direction, false);
	}
	
	/// <summary>
	/// The test is strictly greater, so at 15 or exactly 20 units the result is 200, and at 20.1 it
	/// is 0.
	/// </summary>
	protected float CalculateDamage(Transform target)
	{
		float distance = (target.position - BombOnGround.transform.position).magnitude;
		if(distance > _damageRadius)
		{
			return 0;
		}
		return _damage;
	}

	/// <summary>
	/// Everything before the yield runs inside StartCoroutine, so the explosion is placed while
	/// BombOnGround still exists. After _explosionLifeTime seconds it is destroyed.
	/// </summary>
	IEnumerator PlayExplosion(GameObject prefab)
	{
		UnityEngine.Object go = Instantiate(prefab, BombOnGround.transform.position, Quaternion.identity);

		PW_AudioSys.instance.Play(_bombExplodeSound, Utilities.CurrentPlayer.transform, PW_AudioSys.instance.GetEffectsVolume(), 1f, true);
		yield return new WaitForSeconds(_explosionLifeTime);

		Destroy(go);

	}

	#endregion

	#region Control

	/// <summary>
	/// Ignored when there is no local quark player or that player is neither active nor wasted.
	/// position is the set-point index and timerSecs the countdown; both are used only by
	/// PlantBomb.
	/// </summary>
	public void HandleQuarkBombEvent(BombActionType bombActionType, int playerQuarkId, int position, float timerSecs)
	{
		QuarkRoomPlayer player = CoreModel.TryGetLocalQuarkPlayer();
		if(player == null || (!player.IsActive && !player.IsWasted))
		{
			return;
		}
		switch (bombActionType)
		{
			case BombActionType.PickBomb:
				PickBombFinish(playerQuarkId);
				break;

			case BombActionType.PlantBomb:
				PlantBombFinish(position, timerSecs);
				break;

			case BombActionType.DiffuseBomb:
				DiffuseBombFinish();
				break;
			case BombActionType.ExplodeBomb:
				ExplodeBombFinish();
				break;
			case BombActionType.RespawnBomb:
				DropBomb(PW_SpawnSystem.GetBombSpawnPoint().transform.position);
				break;
		}
	}

	#endregion
}
