/*
 * Every frame, copies the start-line transforms slot by slot into the AllWayPoints component on
 * the object named Precalculate, overwriting its StartingPoints and OncomingStartingPoints.
 */
using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

public class CityStartingWaypoints : ModBehaviour
{
    private AllWayPoints AWP;

    public Transform[] StartlinePoints;

    public Transform[] OncomingStartlinePoints;

    void Start()
    {
        
    }

    void Update()
    {
        AWP = GameObject.Find("Precalculate").GetComponent<AllWayPoints>();
        // Both loops run to AWP's array lengths, so the local arrays must be at least that long.
        for (int i = 0; i<AWP.StartingPoints.Length; i++) {
            AWP.StartingPoints[i] = StartlinePoints[i];
        }
        for (int i = 0; i<AWP.OncomingStartingPoints.Length; i++) {
            AWP.OncomingStartingPoints[i] = OncomingStartlinePoints[i];
        }
    }
}
