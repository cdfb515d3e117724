/*
 * Spins the object it sits on by adding to an angle every physics step and writing that angle,
 * scaled per axis by SpinDir, into its local Euler angles; flipped wheels get an extra 180° on y.
 */
using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

public class FerrisWheel : ModBehaviour
{
    public Transform Wheel;
    public Vector3 SpinDir = new Vector3(1, 0, 0);
    public int SpinSpeed = 10;
    private float Rot;
    public bool flipedwheels;

    void FixedUpdate()
    {
        Wheel = this.transform;
        // At SpinSpeed 10 and a 0.02 s step, Rot grows by 0.2° per step, or 10° per second.
        Rot += Time.deltaTime * SpinSpeed;

        if (flipedwheels == true)
        {
            Wheel.localEulerAngles = new Vector3(Rot * SpinDir.x, (Rot*SpinDir.y) + 180, Rot * SpinDir.z);
        }else{
            Wheel.localEulerAngles = new Vector3(Rot * SpinDir.x, Rot * SpinDir.y, Rot * SpinDir.z);
        }
    }
}
