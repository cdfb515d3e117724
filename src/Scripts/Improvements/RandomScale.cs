/*
 * Gives the object one random uniform scale at start, then disables itself.
 */
using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

public class RandomScale : ModBehaviour {
    private float ScaleTimer;
    public float MinScale = 0.8f;
    public float MaxScale = 2.0f;

    void Start () {
        Vector3 NewScale = new Vector3(0, 0, 0);
        // Mathf.Lerp clamps t to 0..1, so every draw above 1 gives MaxScale, and about half of
        // objects end at 2.0.
        float TempScale = Random.Range(0f, 2f);
		NewScale.x = Mathf.Lerp(MinScale, MaxScale, TempScale);
        NewScale.y = Mathf.Lerp(MinScale, MaxScale, TempScale);
        NewScale.z = Mathf.Lerp(MinScale, MaxScale, TempScale);
		transform.localScale = NewScale;
        this.gameObject.GetComponent<RandomScale>().enabled = false;
    }
}
