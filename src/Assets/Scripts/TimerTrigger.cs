using ModTool.Interface;
using UnityEngine;

public class TimerTrigger : ModBehaviour
{
    public bool IsFirstStartTrigger;
    public bool IsSecondStartTrigger;
    public bool IsFinish = false;
    public bool InTrigger = false;
    public bool IsSingleplayer = true;

    private void OnTriggerEnter(Collider other)
    {
        // Start triggers accept the local player, or also the networked one when not singleplayer.
        if ((other.transform.root.name == "Player_Human" || other.transform.root.name == "Player_Networked") && !IsFinish && IsSingleplayer == false)
        {
            InTrigger = true;
        }
        if (other.transform.root.name == "Player_Human" && !IsFinish && IsSingleplayer)
        {
            InTrigger = true;
        }
        // The finish trigger counts only the local player.
        if (other.transform.root.name == "Player_Human" && IsFinish)
        {
            InTrigger = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {

        // Only the local player clears the flag, so a networked player leaving keeps it set.
        if (other.transform.root.name == "Player_Human")
        {
            InTrigger = false;
        }
    }
}
