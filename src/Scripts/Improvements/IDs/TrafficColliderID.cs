/*
 * Empty component with no fields or methods of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

public class TrafficColliderID : ModBehaviour
{
}
