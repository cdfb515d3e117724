/*
 * Each frame, rebuilds both lanes from the start points plus every WayPointID or OncomingWPID in
 * the scene. It spawns a car from a random prefab on each marker whose CanSpawnCar is still set,
 * then clears the flag so that marker does not spawn again. A spawned car's TrafficAI gets the
 * marker's index in its lane, and its own Update then reads these lists with that index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ModTool.Interface;

public class AllWayPoints : ModBehaviour
{
    public bool CanSpawnCar = true;

    public Transform[] StartingPoints;

    public Transform[] OncomingStartingPoints;

    public GameObject[] CarPrefabs;

    public List<GameObject> AllSpawnedCars = new List<GameObject>();

    public List<Transform> WayPoints = new List<Transform>();

    public List<Transform> OncomingWayPoints = new List<Transform>();

    void Update()
    {
        // Both lanes in track order: the start line first, then the rooms' waypoints
        List<WayPointID> LaneIDs = FindObjectsOfType<WayPointID>().Reverse().ToList();
        List<OncomingWPID> OncomingIDs = FindObjectsOfType<OncomingWPID>().Reverse().ToList();
        WayPoints = StartingPoints.Concat(LaneIDs.Select(w => w.transform)).ToList();
        OncomingWayPoints = OncomingStartingPoints.Concat(OncomingIDs.Select(w => w.transform)).ToList();

        if (CanSpawnCar)
        {
            foreach (WayPointID WP in LaneIDs.Where(w => w.CanSpawnCar))
            {
                SpawnCar(WP.transform, false, WayPoints);
                WP.CanSpawnCar = false;
            }
            foreach (OncomingWPID WP in OncomingIDs.Where(w => w.CanSpawnCar))
            {
                SpawnCar(WP.transform, true, OncomingWayPoints);
                WP.CanSpawnCar = false;
            }
        }
    }

    void SpawnCar(Transform Point, bool IsOncoming, List<Transform> Lane)
    {
        // Random.Range with ints excludes the upper bound, so with three prefabs it picks index 0,
        // 1 or 2.
        GameObject Car = Instantiate(CarPrefabs[Random.Range(0, CarPrefabs.Length)], Point.position, Point.rotation);
        TrafficAI AI = Car.transform.GetChild(1).GetComponent<TrafficAI>();
        AI.IsOncoming = IsOncoming;
        // The marker's index in the lane just built, e.g. 1 for the first room waypoint after a
        // single start point; TrafficAI counts on from it.
        AI.WaypointsIndex = Lane.IndexOf(Point);
        AllSpawnedCars.Add(Car);
    }
}
