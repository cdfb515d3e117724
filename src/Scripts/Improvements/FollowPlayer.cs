/*
 * Each frame, places this object above the object named Player_Human at a fixed height of 10 and
 * copies only its yaw.
 */
using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

public class FollowPlayer : ModBehaviour
{

    private Transform PlayerPos;

    void Update()
    {
        if (GameObject.Find("Player_Human") != null)
        {
            PlayerPos = GameObject.Find("Player_Human").transform;
            this.transform.position = new Vector3(PlayerPos.position.x,10,PlayerPos.position.z);
            this.transform.eulerAngles = new Vector3(0,PlayerPos.eulerAngles.y,0);
        }
    }
}
