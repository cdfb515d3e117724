/*
 * Component that only holds a public string identifier, GOID.
 */
using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

public class ObjectID : ModBehaviour
{
    public string GOID;
}
