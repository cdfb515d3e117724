/*
 * Each frame, moves this object under the scene object named RoomParent, then disables this
 * component.
 */
using ModTool.Interface;
using UnityEngine;

public class SetRoomParent : ModBehaviour
{
    GameObject NewParent;
    private void Update()
    {
        NewParent = GameObject.Find("RoomParent");
        transform.parent = NewParent.transform;
        if (transform.parent.name == "RoomParent")
        {
            GetComponent<SetRoomParent>().enabled = false;
        }
    }
}
