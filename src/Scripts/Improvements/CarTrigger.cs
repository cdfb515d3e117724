/*
 * Keeps a list of colliders named Car1, Car2 or Car3 inside this trigger and sets IsBraking while
 * any remain. Update drops destroyed entries each frame, so the flag clears even when no exit
 * event arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

public class CarTrigger : ModBehaviour
{
    public bool IsBrakeTrigger = true;

    public bool IsBraking = false;

    private List<Collider> CarsInside = new List<Collider>();

    void Update()
    {
        //A car destroyed inside the trigger never leaves it
        CarsInside.RemoveAll(car => car == null);
        IsBraking = CarsInside.Count > 0;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.name == "Car1" || other.name == "Car2" || other.name == "Car3") {
            CarsInside.Add(other);
            IsBraking = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.name == "Car1" || other.name == "Car2" || other.name == "Car3") {
            CarsInside.Remove(other);
            // Another car may still be inside, so the flag is recomputed rather than cleared.
            IsBraking = CarsInside.Count > 0;
        }
    }
}
