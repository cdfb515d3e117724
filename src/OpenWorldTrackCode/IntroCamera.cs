/*
 * Drives the main camera on a fly-over of the generated rooms until the player takes over. Each
 * LateUpdate it works out the camera's velocity from its last position and eases the view toward
 * that motion. It then moves the camera above the SnapPoint of one entry of Precal.SpawnedRooms,
 * stepping back and forth through that list as each point is reached once the seed is marked
 * generated.
 */
using UnityEngine;
using System;
using System.Linq;
using ModTool.Interface;
    
public class IntroCamera : ModBehaviour
{
    private GameObject mainCamera;
    public PreCalculate Precal;
    public AllWayPoints WayPoints;
    [SerializeField]
    private int Index = 0;
    [SerializeField]
    private float HitDistance;
    [SerializeField]
    private Vector3 CamVelocity;
    private Vector3 PrevPos, SmoothCamLook, TargetPos, TargetRot, CamPos;
    private bool IndexReverse;

    private void Start()

    {
        mainCamera = GameObject.FindWithTag("MainCamera");
        CamPos = new Vector3(0f, 40f, 0f);

    }

    private void LateUpdate()
    {
        // Once an object named Player_Human exists and any key is held, the script switches itself
        // off, though the rest of this frame still runs.
        if (GameObject.Find("Player_Human") && Input.anyKey)
            transform.GetComponent<IntroCamera>().enabled = false;

        
            Vector3 CurrentPos = mainCamera.transform.position;
            // Velocity is last frame's move divided by the frame time, and it is what the look
            // direction follows below.
            CamVelocity = (CurrentPos - PrevPos) / Time.deltaTime;
            PrevPos = CurrentPos;

        if (Precal.SpawnedRooms.Count < 1)
        {
            mainCamera.transform.position = new Vector3(0f,40f,0f);
            Index = 0;
        }
        // With one or two rooms nothing moves; the tour needs at least three.
        if (Precal.SpawnedRooms.Count > 2 && Precal.SpawnedRooms.Any())
        {
            //Cast a ray to see the current height of the floor.
            if (Physics.Raycast(mainCamera.transform.position, Vector3.up * -1, out var hit, 100f))
            {
                HitDistance = hit.distance - 20;

            }

            HitDistance = Mathf.Clamp(HitDistance, -40, 40);

            if (Precal.SpawnedRooms[Index] != null)
            {
                TargetPos = Precal.SpawnedRooms[Index].transform.Find("SnapPoint").position;
            }

            // The look direction eases toward the velocity tilted down by 10, changing at most 5
            // units per second, so the camera turns gradually instead of snapping.
            SmoothCamLook = Vector3.MoveTowards(SmoothCamLook, new Vector3(CamVelocity.x, CamVelocity.y - 10, CamVelocity.z), Time.deltaTime * 5f);
            mainCamera.transform.rotation = Quaternion.LookRotation(SmoothCamLook,Vector3.up);

            CamPos = mainCamera.transform.position;

            CamPos = Vector3.MoveTowards(CamPos, new Vector3(TargetPos.x, TargetPos.y + 42, TargetPos.z), Time.deltaTime * 20f);
            mainCamera.transform.position = CamPos;

            // Taking 42 off the camera height measures only the offset from the snap point, and
            // closer than 40 advances Index. With 5 rooms it runs 0 to 4, flips at 4, runs back 3
            // to 0, then goes forward again.
            if (Vector3.Distance(new Vector3(mainCamera.transform.position.x, mainCamera.transform.position.y - 42, mainCamera.transform.position.z), new Vector3(TargetPos.x, TargetPos.y, TargetPos.z)) < 40 && Precal.GeneratedSeed)
            {

                if (Index == Precal.SpawnedRooms.Count - 1)
                {
                    IndexReverse = true;
                }
                if(Index == 0)
                {
                    IndexReverse = false;
                }

                if(!IndexReverse)
                {
                    Index++;
                }
                else
                {
                    Index--;
                }
            }
        }
    }
}
