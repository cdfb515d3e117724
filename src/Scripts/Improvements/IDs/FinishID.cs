/*
 * On start, registers its own GameObject as the FinishBlock of the PreCalculate component found in
 * the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

public class FinishID : ModBehaviour
{
    private GameObject MainObject;
    void Start()
    {
        MainObject = FindObjectOfType<PreCalculate>().gameObject;
        MainObject.GetComponent<PreCalculate>().FinishBlock = this.gameObject;
    }
}
