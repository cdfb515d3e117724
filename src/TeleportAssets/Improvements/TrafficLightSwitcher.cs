/*
 * Switches between two sets of traffic lights every 10 seconds by sinking one set 20 units below
 * its starting height while the other stands at its start. Start records each light's world
 * position, and Update rebuilds every position from those records, so Start must run first and the
 * arrays must keep their length.
 */
using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

public class TrafficLightSwitcher : ModBehaviour
{
    public Transform[] NormalTrafficLights;
    public Transform[] CrossRoadTrafficLights;
    public Vector3[] UnmodifiedCrtlPos;
    public Vector3[] UnmodifiedNtlPos;
    private float LightTimer;
    /// <summary>
    /// The two flags start opposite and always flip together, so exactly one set is lowered at any
    /// time; the normal lights start lowered.
    /// </summary>
    private bool Normalbool = true;
    private bool CrossRoadBool = false;

    void Start() {
        UnmodifiedNtlPos = new Vector3[NormalTrafficLights.Length];
        for (int i = 0;i<NormalTrafficLights.Length;i++) {
            UnmodifiedNtlPos[i] = NormalTrafficLights[i].position;
        }
        UnmodifiedCrtlPos = new Vector3[CrossRoadTrafficLights.Length];
        for (int i = 0;i<CrossRoadTrafficLights.Length;i++) {
            UnmodifiedCrtlPos[i] = CrossRoadTrafficLights[i].position;
        }
    }

    void Update()
    {
        LightTimer += Time.deltaTime;

        if (LightTimer > 10) {
            // Resetting to 0 rather than subtracting 10 drops the overshoot, so each phase lasts
            // slightly over 10 s.
            LightTimer = 0;
            Normalbool = !Normalbool;
            CrossRoadBool = !CrossRoadBool;
        }

        for (int i = 0;i<NormalTrafficLights.Length;i++) {
            if (Normalbool) {
                NormalTrafficLights[i].position = new Vector3(UnmodifiedNtlPos[i].x,UnmodifiedNtlPos[i].y - 20,UnmodifiedNtlPos[i].z);
            }else {
                NormalTrafficLights[i].position = new Vector3(UnmodifiedNtlPos[i].x,UnmodifiedNtlPos[i].y,UnmodifiedNtlPos[i].z);
            }
        }

        for (int i = 0;i<CrossRoadTrafficLights.Length;i++) {
            if (CrossRoadBool) {
                CrossRoadTrafficLights[i].position = new Vector3(UnmodifiedCrtlPos[i].x,UnmodifiedCrtlPos[i].y - 20,UnmodifiedCrtlPos[i].z);
            }else {
                CrossRoadTrafficLights[i].position = new Vector3(UnmodifiedCrtlPos[i].x,UnmodifiedCrtlPos[i].y,UnmodifiedCrtlPos[i].z);
            }
        }
    }
}
