/*
 * Drives one traffic car along a lane of waypoints. The NavMeshAgent on the car's first child does
 * the pathing, and this body copies its position each frame and turns to face the way it moved.
 * Within 2 units of the target it moves its index on: lane cars count up through
 * AllWayPoints.WayPoints and oncoming cars count down through OncomingWayPoints. Once the index
 * leaves the list, the whole car is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using ModTool.Interface;

public class TrafficAI : ModBehaviour
{
    public bool IsOncoming = false;
    public int WaypointsIndex;

    private const float ReachDistance = 2f;
    private AllWayPoints AWP;
    private NavMeshAgent Agent;
    private CarTrigger Trigger;

    void Start()
    {
        AWP = FindObjectOfType<AllWayPoints>();
        // The agent sits on the parent's first child and the brake trigger somewhere under the
        // parent, the layout the Car template builds.
        Agent = transform.parent.GetChild(0).GetComponent<NavMeshAgent>();
        Trigger = transform.parent.GetComponentInChildren<CarTrigger>();
    }

    void Update()
    {
        List<Transform> Lane = IsOncoming ? AWP.OncomingWayPoints : AWP.WayPoints;
        // Past either end of its lane the car is done
        if (WaypointsIndex < 0 || WaypointsIndex >= Lane.Count)
        {
            Destroy(transform.parent.gameObject);
            return;
        }

        // Braking only stops the agent; its destination is still set each frame.
        Agent.isStopped = Trigger != null && Trigger.IsBraking;
        Agent.destination = Lane[WaypointsIndex].position;

        Vector3 Step = Agent.transform.position - transform.position;
        transform.position = Agent.transform.position;
        if (Step != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(Step, Vector3.up);
        }

        if (Vector3.Distance(transform.position, Agent.destination) < ReachDistance)
        {
            if (IsOncoming == false)
            {
                WaypointsIndex++;
            }
            else
            {
                WaypointsIndex--;
            }
        }
    }
}
