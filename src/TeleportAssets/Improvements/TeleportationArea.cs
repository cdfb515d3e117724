/*
 * Teleports spawned cars that come within 4 units of TeleportationSpot1 to a destination claimed
 * from the scene by name. Each frame it reads the car list from the AllWayPoints found at start. A
 * teleported car has its agent warped, its body moved, rotated and pushed forward, and its
 * waypoint index stepped once in its direction of travel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ModTool.Interface;

public class TeleportationArea : ModBehaviour
{
    public GameObject TeleportationSpot1;
    public GameObject TeleportationSpot2;
    private AllWayPoints AWPComponent;
    public bool IsOncoming = false;

    public List<GameObject> SpawnedCars = new List<GameObject>();

    void Start() {
        AWPComponent = FindObjectOfType(typeof(AllWayPoints)) as AllWayPoints;
    }

    void Update()
    {
        if (TeleportationSpot2 == null) {
            if (IsOncoming == false && GameObject.Find("DrainageEnd") != null) {
                TeleportationSpot2 = GameObject.Find("DrainageEnd");
                // Renaming makes later GameObject.Find calls by the original name miss this
                // object, so other areas claim a different one.
                TeleportationSpot2.name = "(Taken)DrainageEnd";
            }else if (IsOncoming == true && GameObject.Find("DrainageEndOncoming") != null) {
                TeleportationSpot2 = GameObject.Find("DrainageEndOncoming");
                TeleportationSpot2.name = "(Taken)DrainageEndOncoming";
            }
        }

        // Assigning a List copies the reference, so SpawnedCars is the very list AllWayPoints
        // holds.
        SpawnedCars = AWPComponent.AllSpawnedCars;
        if (SpawnedCars.Count > 0) {
            foreach (GameObject i in SpawnedCars) {
                bool CheckCarTeled = false;
                if (i != null) {
                    // Each car must have its NavMeshAgent on child 0 and its body, with Rigidbody
                    // and TrafficAI, on child 1.
                    UnityEngine.AI.NavMeshAgent CarAgentComponent = i.transform.GetChild(0).GetComponent<UnityEngine.AI.NavMeshAgent>();
                    if ((Vector3.Distance(i.transform.GetChild(1).transform.position, TeleportationSpot1.transform.position) < 4) && TeleportationSpot2 != null && CheckCarTeled != true) {
                        CheckCarTeled = true;
                        CarAgentComponent.Warp(TeleportationSpot2.transform.position);
                        i.transform.GetChild(1).transform.position = TeleportationSpot2.transform.position;
                        i.transform.GetChild(1).transform.rotation = TeleportationSpot2.transform.rotation;
                        // The car leaves at 5 units/s along the destination's forward.
                        i.transform.GetChild(1).GetComponent<Rigidbody>().velocity = TeleportationSpot2.transform.forward * 5;

                        // Non-oncoming cars advance the index, and oncoming ones step it back.
                        if (i.transform.GetChild(1).GetComponent<TrafficAI>().IsOncoming == false) {
                            i.transform.GetChild(1).GetComponent<TrafficAI>().WaypointsIndex++;
                        }else {
                            i.transform.GetChild(1).GetComponent<TrafficAI>().WaypointsIndex--;
                        }
                    }
                }else {
                    CheckCarTeled = false;
                }
            }
        }
    }
}
