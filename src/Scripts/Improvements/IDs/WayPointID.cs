/*
 * Component holding a single CanSpawnCar flag that starts out true.
 */
using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

public class WayPointID : ModBehaviour
{
    public bool CanSpawnCar = true;
}
