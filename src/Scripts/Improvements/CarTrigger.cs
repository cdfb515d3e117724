using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

public class CarTrigger : ModBehaviour
{
    public bool IsBrakeTrigger = true;

    public bool IsBraking = false;

    void OnTriggerEnter(Collider other)
    {
        if (other.name == "Car1" || other.name == "Car2" || other.name == "Car3") {
            IsBraking = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.name == "Car1" || other.name == "Car2" || other.name == "Car3") {
            IsBraking = false;
        }
    }
}
