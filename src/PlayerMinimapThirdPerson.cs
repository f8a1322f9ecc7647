using CaltaTix.Legion;
using CaltaTix.Legion.Quark;
using UnityEngine;

/// <summary>
/// Radar mark of another player. Allies are always shown. An enemy shows only while highlighted
/// (for a while after it shoots or throws) and, after its death, for DeathMarkSeconds once
/// ResetDeathTimer is called.
/// </summary>
public class PlayerMinimapThirdPerson : LegionBehaviour
{
    public float DeathMarkSeconds = 3f;
    public Color AllyColor = Color.blue;
    public Color EnemyColor = Color.red;

    private bl_MiniMapItem _mapItem;
    private bool _isAlly;
    private float _highlightEndTime;
    private float _deathMarkEndTime;

    private void Awake()
    {
        _mapItem = GetComponent<bl_MiniMapItem>();
    }

    private void Update()
    {
        if (_mapItem != null)
        {
            _mapItem.IsEnabled = _isAlly || Time.time < _highlightEndTime || Time.time < _deathMarkEndTime;
        }
    }

    public void SetupMinimap(QuarkRoomPlayer player)
    {
        QuarkRoomPlayer localPlayer = CoreModel.TryGetLocalQuarkPlayer();
        // Without teams every other player is an enemy.
        _isAlly = localPlayer != null && CoreModel.QuarkTournament.RequireTeams && localPlayer.IsAlly(player);
        if (_mapItem != null)
        {
            _mapItem.SetColor(_isAlly ? AllyColor : EnemyColor);
        }
    }

    /// <summary>
    /// Shows the mark for at least the given seconds from now.
    /// </summary>
    public void AddHighlight(float seconds)
    {
        _highlightEndTime = Mathf.Max(_highlightEndTime, Time.time + seconds);
    }

    public void ResetHighlight()
    {
        _highlightEndTime = 0f;
        _deathMarkEndTime = 0f;
    }

    public void ResetDeathTimer()
    {
        _deathMarkEndTime = Time.time + DeathMarkSeconds;
    }
}
