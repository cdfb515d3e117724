/*
 * Each physics step, moves this object to the main camera's position, provided an object tagged
 * MainCamera exists.
 */
using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

public class FollowCamera : ModBehaviour
{
    void FixedUpdate()
    {
        if (GameObject.FindWithTag("MainCamera") != null)
        {
            this.transform.position = Camera.main.transform.position;
        }
    }
}
