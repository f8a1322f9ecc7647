/*
 * Adds a red minimap marker for a bomb site once the tournament is running, and removes itself in
 * any mode other than BombMode. If the tournament hasn't started, it waits for StateUpdated to
 * report Running, then unsubscribes before setup so setup runs once. The icon path puts the
 * BombPlace value's name between a fixed prefix and suffix. OnDestroy unsubscribes again, which
 * does nothing if the handler was already removed.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Quark;
using UnityEngine;

public class BombPlaceRadarItem : LegionBehaviour
{
	public BombPlaceType BombPlace;
	public int Size = 20;
	public int OffScreenSize;

	private Sprite _placeSprite;
	private bl_MiniMapItem _mapItem;

	private void Awake()
	{
		if(CoreModel.QuarkTournament.IsStarted)
		{
			SetupRadarItem();
		}
		else
		{
			CoreModel.QuarkTournament.StateUpdated += OnRoomStateUpdated;
		}
	}

	private void OnRoomStateUpdated(QuarkRoomState state)
	{
		if(state == QuarkRoomState.Running)
		{
			CoreModel.QuarkTournament.StateUpdated -= OnRoomStateUpdated;
			SetupRadarItem();
		}
	}

	private void SetupRadarItem()
	{
		if(CoreModel.QuarkTournament.GameType != QuarkRoomType.BombMode)
		{
			Destroy(this);
			return;
		}
		_placeSprite = Resources.Load<Sprite>("Radar/radar_bomb_place" + BombPlace + "_icon");
		_mapItem = gameObject.AddComponent<bl_MiniMapItem>();
		_mapItem.isInteractable = false;
		_mapItem.InfoItem = string.Empty;
		_mapItem.Size = Size;
		_mapItem.OffScreenSize = OffScreenSize;
		_mapItem.Target = transform;
		_mapItem.GraphicPrefab = Resources.Load<GameObject>("Radar/RadarItem");
		_mapItem.Icon = _placeSprite;
		_mapItem.SetColor(Color.red);
		_mapItem.IsUseLevelIndicators = true;
	}

	private void OnDestroy()
	{
		CoreModel.QuarkTournament.StateUpdated -= OnRoomStateUpdated;
	}
}
