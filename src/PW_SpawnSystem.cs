using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawn points of a battle map. Players spawn at a random point of their team: team 0 uses
/// FirstTeamSpawnPoints, team 1 SecondTeamSpawnPoints, and any other team (or a team without
/// points) draws from both. Bomb mode takes the bomb's spawn point and its set points from here.
/// </summary>
public class PW_SpawnSystem : MonoBehaviour
{
    public Transform[] FirstTeamSpawnPoints = new Transform[0];
    public Transform[] SecondTeamSpawnPoints = new Transform[0];

    /// <summary>
    /// Where the bomb lies at the start of a bomb-mode round.
    /// </summary>
    public GameObject BombSpawnPoint;

    /// <summary>
    /// Places where the bomb can be planted. Their order is the set point index sent to the
    /// server.
    /// </summary>
    public List<GameObject> BombSetPoints = new List<GameObject>();

    /// <summary>
    /// Signs of the bomb places, shown only in bomb mode.
    /// </summary>
    public GameObject BombSignsRoot;

    /// <summary>
    /// Null when there is no point at all.
    /// </summary>
    public Transform GetRandomSpawnPoint(int team)
    {
        List<Transform> points = new List<Transform>();
        if (team == 0 || team == 1)
        {
            AddPoints(points, team == 0 ? FirstTeamSpawnPoints : SecondTeamSpawnPoints);
        }
        if (points.Count == 0)
        {
            AddPoints(points, FirstTeamSpawnPoints);
            AddPoints(points, SecondTeamSpawnPoints);
        }
        if (points.Count == 0)
        {
            return null;
        }
        return points[Random.Range(0, points.Count)];
    }

    public GameObject GetBombSpawnPoint()
    {
        return BombSpawnPoint;
    }

    /// <summary>
    /// Null while the map has no set points.
    /// </summary>
    public List<GameObject> GetBombSetPoints()
    {
        if (BombSetPoints == null || BombSetPoints.Count == 0)
        {
            return null;
        }
        return BombSetPoints;
    }

    private static void AddPoints(List<Transform> list, Transform[] points)
    {
        if (points == null)
        {
            return;
        }
        foreach (Transform point in points)
        {
            if (point != null)
            {
                list.Add(point);
            }
        }
    }
}
