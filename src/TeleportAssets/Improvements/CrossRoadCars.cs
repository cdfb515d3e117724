/*
 * Moves four groups of transforms along their local z axis each frame and wraps them across a
 * 110-unit strip so they loop endlessly. CarsPos and CarsPos2 travel toward negative z, and the
 * opposing groups toward positive z, each group at its own speed field. Only the first group slows
 * for obstacles.
 */
using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

public class CrossRoadCars : ModBehaviour
{
    public Transform[] CarsPos;
    public Transform[] CarsPos2;
    public Transform[] OpposingCarsPos;
    public Transform[] OpposingCarsPos2;
    public float CarSpeed;
    public float CarSpeed2;
    public float CarSpeed3;
    public float CarSpeed4;

    private float TempSpeed1;

    void Update()
    {
        if (CarsPos.Length > 0) {
            foreach (Transform i in CarsPos) {
                RaycastHit Hit;
                // The ray starts 1 unit above the car's pivot and reaches 10 units along its
                // forward; any hit sets the target speed to 1, otherwise 10.
                if (Physics.Raycast(new Vector3(i.position.x,i.position.y + 1,i.position.z),i.forward, out Hit, 10)) {
                    TempSpeed1 = 1;
                }else {
                    TempSpeed1 = 10;
                }
                // The whole group shares one CarSpeed, which is stepped toward each car's target
                // in turn by up to Time.deltaTime × 50 per car (1.0 at 0.02 s).
                CarSpeed = Mathf.MoveTowards(CarSpeed,TempSpeed1,Time.deltaTime * 50);
                i.localPosition -= new Vector3(0,0,Time.deltaTime * CarSpeed);
                // Passing -55 snaps z to 55 and keeps x and y.
                if (i.localPosition.z < -55) {
                    i.localPosition = new Vector3(i.localPosition.x,i.localPosition.y,55);
                }
            }
        }
        if (CarsPos2.Length > 0) {
            foreach (Transform i in CarsPos2) {
                i.localPosition -= new Vector3(0,0,Time.deltaTime * CarSpeed2);
                if (i.localPosition.z < -55) {
                    i.localPosition = new Vector3(i.localPosition.x,i.localPosition.y,55);
                }
            }
        }
        if (OpposingCarsPos.Length > 0) {
            foreach (Transform i in OpposingCarsPos) {
                i.localPosition += new Vector3(0,0,Time.deltaTime * CarSpeed3);
                if (i.localPosition.z > 55) {
                    i.localPosition = new Vector3(i.localPosition.x,i.localPosition.y,-55);
                }
            }
        }
        if (OpposingCarsPos2.Length > 0) {
            foreach (Transform i in OpposingCarsPos2) {
                i.localPosition += new Vector3(0,0,Time.deltaTime * CarSpeed4);
                if (i.localPosition.z > 55) {
                    i.localPosition = new Vector3(i.localPosition.x,i.localPosition.y,-55);
                }
            }
        }
    }
}
