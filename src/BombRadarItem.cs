/*
 * Drives the minimap icon on the ground bomb: green when dropped, red when planted, hidden after a
 * diffuse or explosion, and shown only to terrorists. Awake expects bl_MiniMapItem and
 * BombOnGroundBehaviour on the same GameObject.
 */
using System;
using UnityEngine;
using CaltaTix.Legion;
using CaltaTix.Legion.Quark;

public class BombRadarItem : LegionBehaviour
{
	[Header("Icons")]
	public Sprite DefaultIcon;

	private bl_MiniMapItem _mapItem;
	private BombOnGroundBehaviour _bomb;
	private QuarkRoomPlayer _quarkRoomPlayer;

	private void Awake()
	{
		_mapItem = GetComponent<bl_MiniMapItem>();
		_bomb = GetComponent<BombOnGroundBehaviour>();
		_bomb.OnBombStateChanged += OnBombStateChanged;
		_quarkRoomPlayer = CoreModel.LocalQuarkPlayer;
	}

	private void Start()
	{
		_mapItem.SetIcon(DefaultIcon);
		// The bomb only notifies on change, so a state equal to its starting value never raises
		// the event. This call applies the current state once.
		OnBombStateChanged(_bomb.BombState, _bomb.BombState);
	}

	private bool _isVisible = true;
	private void Update()
	{
		// Recomputed every frame from the team and the last state, so hiding holds even if
		// something else re-enables the item.
		_mapItem.IsEnabled = _quarkRoomPlayer.Team == BombModeControllerBehaviour.TERRORIST_TEAM_ID && _isVisible;
	}

	private void OnBombStateChanged(BombState @new, BombState old)
	{
		switch (@new)
		{
			case BombState.Droped:
				_mapItem.SetColor(Color.green);
				_isVisible = true;
				break;
			case BombState.Planted:
				_mapItem.SetColor(Color.red);
				_isVisible = true;
				break;
			case BombState.Diffused:
			case BombState.Exploded:
				_isVisible = false;
				break;

			default:
				// Any state outside the four handled ones throws, so a new BombState value must be
				// added here.
				throw new Exception("Unsuppoted bomb state: " + @new);
		}
	}

	public void OnDestroy()
	{
		_bomb.OnBombStateChanged -= OnBombStateChanged;
	}
}
