/*
 * Component holding one flag, CanSpawnCar, which starts out true.
 */
using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

public class OncomingWPID : ModBehaviour
{
    public bool CanSpawnCar = true;
}
