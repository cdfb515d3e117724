using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

/// <summary>
/// Toggles the pause menu and eases the spawner camera between a quarter-screen corner view and a
/// full-screen overview of the spawned objects.
/// </summary>
public class PauseDetection : ModBehaviour
{
    public GameObject[] MenuCanvas;
    public GameObject SpawnerCamera;
    public bool MenuActive = false;
    public ObjectID[] SpawnedRoomIds;
    public CreationEnabler TrackEditorSwitch;

    public float PointsDist;
    public float NewOrthSize;
    public LayerMask CameraMask;

    private float TempSize;
    private float TempPosX;
    private float TempPosZ;
    private float NewPosX;
    private float NewPosZ;
    private float TempRot;
    private float NewRot;
    private Vector2 ViewportRect;
    private Vector2 TempViewportRect;

    public void HideMenu() 
    {
        MenuActive = false;
    }

    void Update()
    {
        //If the game is paused, show the cursor
        if (Time.timeScale < 0.2f) 
        {
            Cursor.visible = true;
        }

        //Allow the player to open/close the pause menu
        if (Input.GetKeyDown("m") || Input.GetKeyDown("joystick button 5")) 
        {
            MenuActive = !MenuActive;
        }

        //Display the pause menu unless the track editor is active
        for (int i = 0;i<MenuCanvas.Length;i++) 
        {
            // Between timeScale 0.2 and 0.7 the cursor is shown here but never hidden below.
            if (MenuActive == true && Time.timeScale > 0.2f) 
            {
                // While TCratorSwitch is true the canvases are left in their current state, but
                // the cursor is still shown.
                if (TrackEditorSwitch.TCratorSwitch == false) 
                {
                    MenuCanvas[i].SetActive(true);
                }
                Cursor.visible = true;
            }else{
                MenuCanvas[i].SetActive(false);
            }
        }

        //If the game is running and the pause menu is closed, hide the cursor
        if (Time.timeScale > 0.7f && MenuActive == false) 
        {
            Cursor.visible = false;
        }

        //Get all of the extra objects
        SpawnedRoomIds = FindObjectsOfType<ObjectID>();

        //Find the distance between the first and the last spawned object to zoom out the cam
        if (SpawnedRoomIds.Length > 0)
        {
            // With no ObjectID present, PointsDist keeps its previous value.
            PointsDist = Vector3.Distance(SpawnedRoomIds[0].transform.position, SpawnedRoomIds[SpawnedRoomIds.Length - 1].transform.position);
        }

        //Update the camera to work the way that it needs to, this is for the pause menu only
        if (MenuActive == true) 
        {
            //If the menu is displayed, zoom out the camera to show the whole track
            TempSize = PointsDist;
            // With no spawned objects the previous target position is kept.
            if (SpawnedRoomIds.Length > 0)
            {
                TempPosX = Mathf.Lerp(SpawnedRoomIds[0].transform.position.x, SpawnedRoomIds[SpawnedRoomIds.Length - 1].transform.position.x, 0.5f);
                TempPosZ = Mathf.Lerp(SpawnedRoomIds[0].transform.position.z, SpawnedRoomIds[SpawnedRoomIds.Length - 1].transform.position.z, 0.5f);
            }
            TempViewportRect = new Vector2(1,1);
            TempRot = 0f;
        }else{
            //If the menu is not displayed, snap back to the players camera
            TempSize = 100;

            // Without a MainCamera-tagged object only the size target changes; position, rect and
            // rotation targets keep their previous values.
            if (GameObject.FindWithTag("MainCamera") != null)
            {
                TempPosX = Camera.main.transform.position.x;
                TempPosZ = Camera.main.transform.position.z;
                TempViewportRect = new Vector2(0.25f,0.25f);
                TempRot = Camera.main.transform.eulerAngles.y;
            }
        }

        // Each frame closes deltaTime*10 of the gap, about a sixth at 60 fps; Lerp clamps t at 1,
        // so below 10 fps it snaps.
        NewOrthSize = Mathf.Lerp(NewOrthSize, TempSize, Time.deltaTime * 10);
        NewPosX = Mathf.Lerp(NewPosX, TempPosX, Time.deltaTime * 10);
        NewPosZ = Mathf.Lerp(NewPosZ, TempPosZ, Time.deltaTime * 10);
        ViewportRect = Vector2.Lerp(ViewportRect, TempViewportRect, Time.deltaTime * 10);
        // LerpAngle turns the short way across the 0/360 boundary.
        NewRot = Mathf.LerpAngle(NewRot, TempRot, Time.deltaTime * 10);

        SpawnerCamera.transform.eulerAngles = new Vector3(90, NewRot, 0); //Menu Cam
        // For example, a PointsDist of 1500 still gives a size of 1100.
        SpawnerCamera.GetComponent<Camera>().orthographicSize = Mathf.Clamp(NewOrthSize, 100, 1100); //Menu Cam
        SpawnerCamera.GetComponent<Camera>().rect = new Rect(0, 0, ViewportRect.x, ViewportRect.y); //Menu Cam
        // Height is fixed at 20; only X and Z follow the targets.
        SpawnerCamera.transform.position = new Vector3(NewPosX, 20, NewPosZ); //Spawner Cam

        //Change the cullingmask of the main cam
        if (Camera.main != null) {
            Camera.main.cullingMask = CameraMask;
        }
    }
}
