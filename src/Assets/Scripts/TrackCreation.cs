/*
 * Builds a track in an editor scene by snapping block prefabs end to end and turns the chain into
 * a seed string. Each placed block sits at the "SnapPoint" child of the block before it, and a
 * preview copy of the currently chosen prefab always waits at the end of the chain. Start and
 * OnEnable reset the chain to a start block under "RoomParent". LateUpdate computes a camera
 * target that follows the preview, and the next Update applies it. Update also handles choosing,
 * placing and removing blocks, moves the water and rebuilds CompleteSeed. TimeChange switches
 * between two lighting presets, and the chosen preset adds a suffix to the seed.
 */
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

public class TrackCreation : ModBehaviour
{
    public Transform EditorCamera;
    public Transform ZoomableCamera;
    public GameObject StartBlock;
    public GameObject PreviewBlock;
    public GameObject[] NarrowRoads;
    public GameObject[] WideRoads;
    public GameObject[] DrainageDitch;
    public GameObject[] NarrowDrain;
    public GameObject[] Tunnels;
    public GameObject[] Pipes;
    public GameObject[] Forest;
    public GameObject[] BossJumps;
    public InputField SeedOutput;
    public Text TimeButton;
    public Dropdown BlockTypeSelect;
    /// <summary>
    /// Position of the previewed prefab within EveryBlock.
    /// </summary>
    public int BlockIndex = 0;
    public string CompleteSeed;
    public Material TimeofDay1;
    public Material TimeofDay2;
    public Material WaterMaterial;
    [SerializeField] Transform WaterGroup;
    public GameObject Light1;
    public GameObject Light2;
    [SerializeField] Light bikeLight;
    private string Modifier2;

    bool TimeOfDayChange = false;
    private Vector3 CamPos;
    private Vector3 CamRot;
    /// <summary>
    /// Placed blocks in track order; entry 0 is the start block, and every later block is placed at
    /// the SnapPoint of the entry before it.
    /// </summary>
    public List<GameObject> SpawnedBlocks = new List<GameObject>();
    /// <summary>
    /// Prefab list of the category selected in the dropdown, which the scroll wheel steps through.
    /// </summary>
    public List<GameObject> EveryBlock = new List<GameObject>();
    public void TimeChange()
    {
        // Start calls this once, which flips the initial false to true, so the editor opens in the
        // dusk preset.
        TimeOfDayChange = !TimeOfDayChange;

        if (TimeOfDayChange)
        {
            bikeLight.enabled = false;
            TimeButton.text = "Time: Dusk";
            RenderSettings.skybox = TimeofDay1;
            Color skyColor;
            if (ColorUtility.TryParseHtmlString("#8292BA", out skyColor))
                RenderSettings.ambientSkyColor = skyColor;
            Color equatorColor;
            if (ColorUtility.TryParseHtmlString("#9D8AA3", out equatorColor))
                RenderSettings.ambientEquatorColor = equatorColor;
            Color groundColor;
            if (ColorUtility.TryParseHtmlString("2A2733", out groundColor))
                RenderSettings.ambientGroundColor = groundColor;
            Light1.SetActive(true);
            Light2.SetActive(false);
            WaterMaterial.SetColor("_WaterFogColor", new Color(47f / 255f, 66f / 255f, 97f / 255f));

        }
        else
        {
            bikeLight.enabled = true;
            TimeButton.text = "Time: Night";
            RenderSettings.skybox = TimeofDay2;
            Color skyColor;
            if (ColorUtility.TryParseHtmlString("#1B2A49", out skyColor))
                RenderSettings.ambientSkyColor = skyColor;
            Color equatorColor;
            if (ColorUtility.TryParseHtmlString("#111F29", out equatorColor))
                RenderSettings.ambientEquatorColor = equatorColor;
            Color groundColor;
            if (ColorUtility.TryParseHtmlString("#0C0B09", out groundColor))
                RenderSettings.ambientGroundColor = groundColor;
            Light1.SetActive(false);
            Light2.SetActive(true);
            WaterMaterial.SetColor("_WaterFogColor", new Color(18f / 255f, 29f / 255f, 47f / 255f));
        }
    }

    /// <summary>
    /// Dropdown values 0 to 7 pick one category array. Any other value keeps the previous list. The
    /// preview is then rebuilt from the first prefab of that list at the end of the chain.
    /// </summary>
    public void ChangeOnButton()
    {
        if (BlockTypeSelect.value == 0)
        {
            EveryBlock = NarrowRoads.ToList();
        }
        if (BlockTypeSelect.value == 1)
        {
            EveryBlock = WideRoads.ToList();
        }
        if (BlockTypeSelect.value == 2)
        {
            EveryBlock = DrainageDitch.ToList();
        }
        if (BlockTypeSelect.value == 3)
        {
            EveryBlock = NarrowDrain.ToList();
        }
        if (BlockTypeSelect.value == 4)
        {
            EveryBlock = Tunnels.ToList();
        }
        if (BlockTypeSelect.value == 5)
        {
            EveryBlock = Pipes.ToList();
        }
        if (BlockTypeSelect.value == 6)
        {
            EveryBlock = Forest.ToList();
        }
        if (BlockTypeSelect.value == 7)
        {
            EveryBlock = BossJumps.ToList();
        }
        BlockIndex = 0;
        Destroy(PreviewBlock);
        PreviewBlock = null;
        PreviewBlock = Instantiate(EveryBlock[BlockIndex], SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.position, SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.rotation) as GameObject;
        if (PreviewBlock.GetComponent<RoomBehavior>() != null)
        {
            PreviewBlock.GetComponent<RoomBehavior>().enabled = false;
        }
    }
    void OnEnable()
    {

        // Rebuilds the start block only when the chain is empty, so re-enabling the editor keeps a
        // track already built.
        if (SpawnedBlocks.Count == 0 || !SpawnedBlocks.Any())
        {
            foreach (Transform child in GameObject.Find("RoomParent").transform)
            {
                Destroy(child.gameObject);
            }
            SpawnedBlocks.Add(Instantiate(StartBlock, new Vector3(0, 0, 0), Quaternion.identity) as GameObject);
            // The start block's runtime behaviours are switched off, so it stays static in the
            // editor.
            SpawnedBlocks[0].GetComponent<RoomBehavior>().enabled = false;
            SpawnedBlocks[0].GetComponent<CityStartingWaypoints>().enabled = false;
            SpawnedBlocks[0].transform.SetParent(GameObject.Find("RoomParent").transform);

            Destroy(PreviewBlock);
            PreviewBlock = null;
            PreviewBlock = Instantiate(NarrowRoads[0], SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.position, SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.rotation) as GameObject;
            PreviewBlock.GetComponent<RoomBehavior>().enabled = false;

            BlockTypeSelect.value = 0;
            ChangeOnButton();

        }
    }
    // Use this for initialization
    void Start()
    {
        // Finds the bike spotlight by a fixed hierarchy path under "Player_Human"; the lookup
        // fails if any named child is missing.
        bikeLight = GameObject.Find("Player_Human").transform.Find("BikeModel").transform.Find("root_Jnt").transform.Find("Frame_Jnt").transform.Find("steer_Jnt").transform.Find("Spotlight").GetComponent<Light>();
        TimeChange();
        if (GameObject.Find("StartingLine") != null)
        {
            Destroy(GameObject.Find("StartingLine"));
        }
        if (PreviewBlock != null)
        {
            PreviewBlock.transform.position = Vector3.zero;
            PreviewBlock.transform.eulerAngles = Vector3.zero;
        }
        EveryBlock = NarrowRoads.ToList();
        CamPos = Vector3.zero;
        CamRot.x = EditorCamera.eulerAngles.x;
        CamRot.y = EditorCamera.eulerAngles.y;

        // Start always resets the chain: it clears the list, destroys whatever is under
        // "RoomParent" and places a new start block at the origin.
        SpawnedBlocks.Clear();

        foreach (Transform child in GameObject.Find("RoomParent").transform)
        {
            Destroy(child.gameObject);
        }
        SpawnedBlocks.Add(Instantiate(StartBlock, new Vector3(0, 0, 0), Quaternion.identity) as GameObject);
        SpawnedBlocks[0].GetComponent<RoomBehavior>().enabled = false;
        SpawnedBlocks[0].GetComponent<CityStartingWaypoints>().enabled = false;
        SpawnedBlocks[0].transform.SetParent(GameObject.Find("RoomParent").transform);

        Destroy(PreviewBlock);
        PreviewBlock = null;
        PreviewBlock = Instantiate(EveryBlock[0], SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.position, SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.rotation) as GameObject;
        PreviewBlock.GetComponent<RoomBehavior>().enabled = false;
    }

    /// <summary>
    /// Only computes the camera target. Update applies CamPos and CamRot in the following frame,
    /// because Update runs before LateUpdate.
    /// </summary>
    void LateUpdate()
    {
        Vector3 PreviewBlockCenter = PreviewBlock.GetComponentInChildren<Renderer>().bounds.center;
        Vector3 ZoomLocalPos = ZoomableCamera.localPosition;
        // The clamp runs before this frame's zoom step, so the distance can pass -6 or -200 by one
        // step of 2 until the next frame clamps it again.
        ZoomLocalPos.z = Mathf.Clamp(ZoomLocalPos.z, -200, -6);
        // MoveTowards limits the step per frame; at 60 frames per second, 250 units per second is
        // about 4.2 units per frame, and vertical movement is slower, at 150.
        CamPos.x = Mathf.MoveTowards(EditorCamera.position.x, PreviewBlockCenter.x, Time.deltaTime * 250f);
        CamPos.y = Mathf.MoveTowards(EditorCamera.position.y, PreviewBlockCenter.y, Time.deltaTime * 150f);
        CamPos.z = Mathf.MoveTowards(EditorCamera.position.z, PreviewBlockCenter.z, Time.deltaTime * 250f);
        CamRot.x = Mathf.Clamp(CamRot.x, 0, 90);


        // Dragging with the left button held rotates the camera, at 5 degrees per unit of mouse
        // axis. Movement within 0.1 of zero is ignored.
        if (Input.GetAxis("Mouse Y") < -0.1 && Input.GetMouseButton(0) || Input.GetAxis("Mouse Y") > 0.1 && Input.GetMouseButton(0))
        {
            CamRot.x += Input.GetAxis("Mouse Y") * 5;
        }
        if (Input.GetAxis("Mouse X") < -0.1 && Input.GetMouseButton(0) || Input.GetAxis("Mouse X") > 0.1 && Input.GetMouseButton(0))
        {
            CamRot.y += Input.GetAxis("Mouse X") * 5;
        }
        // With the left button held the wheel zooms; without it, Update uses the wheel to step
        // through blocks instead.
        if (Input.GetAxis("Mouse ScrollWheel") > 0f && Input.GetMouseButton(0))
        {
            ZoomLocalPos.z += 2;
        }
        if (Input.GetAxis("Mouse ScrollWheel") < 0f && Input.GetMouseButton(0))
        {
            ZoomLocalPos.z -= 2;
        }
        ZoomableCamera.localPosition = ZoomLocalPos;
    }

    // Update is called once per frame 
    void Update()
    {

        if (PreviewBlock != null)
        {
            EditorCamera.position = CamPos;
            EditorCamera.eulerAngles = CamRot;
        }

        // Wheel up steps to the next prefab and stops at the last one, without wrapping. No
        // stepping happens once the last placed block has a FinishID.
        if (Input.GetAxis("Mouse ScrollWheel") > 0f && !SpawnedBlocks[SpawnedBlocks.Count - 1].GetComponent<FinishID>() && !Input.GetMouseButton(0))
        {
            Destroy(PreviewBlock);
            PreviewBlock = null;
            BlockIndex++;
            if (BlockIndex < 0)
            {
                BlockIndex = EveryBlock.Count;
            }
            if (BlockIndex > EveryBlock.Count - 1)
            {
                BlockIndex = EveryBlock.Count - 1;
            }
            PreviewBlock = Instantiate(EveryBlock[BlockIndex], SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.position, SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.rotation) as GameObject;
            if (PreviewBlock.GetComponent<RoomBehavior>() != null)
            {
                PreviewBlock.GetComponent<RoomBehavior>().enabled = false;
            }
        }
        if (Input.GetAxis("Mouse ScrollWheel") < 0f && !SpawnedBlocks[SpawnedBlocks.Count - 1].GetComponent<FinishID>() && !Input.GetMouseButton(0))
        {
            Destroy(PreviewBlock);
            PreviewBlock = null;
            BlockIndex--;
            // Stepping back from 0 gives -1, which is set to Count and then caught by the next
            // check and set to 0, so the index stays at the first prefab.
            if (BlockIndex < 0)
            {
                BlockIndex = EveryBlock.Count;
            }
            if (BlockIndex > EveryBlock.Count - 1)
            {
                BlockIndex = 0;
            }
            PreviewBlock = Instantiate(EveryBlock[BlockIndex], SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.position, SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.rotation) as GameObject;
            PreviewBlock.GetComponent<RoomBehavior>().enabled = false;
        }

        // The water follows the last block: it sits at the y of that block's "TerrainPos" child if
        // there is one, and otherwise 100 units below the block.
        if (!SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("TerrainPos"))
        { WaterGroup.position = new Vector3(0, SpawnedBlocks[SpawnedBlocks.Count - 1].transform.position.y - 100, 0); }
        else
        { WaterGroup.position = new Vector3(0, SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("TerrainPos").position.y, 0); }

        if (Input.GetMouseButtonDown(2)) //For spawning blocks
        {
            if (!SpawnedBlocks[SpawnedBlocks.Count - 1].GetComponent<FinishID>())
            {
                // The new block is a copy of the preview instance, not of the prefab, so it keeps
                // the preview's disabled behaviours.
                SpawnedBlocks.Add(Instantiate(PreviewBlock, SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.position, SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.rotation) as GameObject);
                SpawnedBlocks[SpawnedBlocks.Count - 1].transform.SetParent(GameObject.Find("RoomParent").transform);

                // A block without a SnapPoint leaves the preview where it was; placing a block
                // after it would then fail to find its snap point.
                if (SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint") != null)
                {
                    PreviewBlock.transform.position = SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.position;
                    PreviewBlock.transform.rotation = SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.rotation;
                }
            }
        }
        // Right click removes the newest block but never the start block, and then moves the
        // preview back to the new end of the chain.
        if (Input.GetMouseButtonDown(1) && SpawnedBlocks.Count != 1) //For removing blocks
        {
            Destroy(SpawnedBlocks[SpawnedBlocks.Count - 1]);
            SpawnedBlocks.RemoveAt(SpawnedBlocks.Count - 1);

            PreviewBlock.transform.position = SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.position;
            PreviewBlock.transform.rotation = SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.rotation;
        }

        if (TimeOfDayChange)
        {
            Modifier2 = " TD1";
        }
        else
        {
            Modifier2 = " TD2";
        }

        // The text shown here is the seed built in the previous frame, since CompleteSeed is
        // rebuilt further down.
        SeedOutput.text = CompleteSeed;

        if (PreviewBlock.GetComponentInChildren<TeleportationArea>() != null)
        {
            PreviewBlock.GetComponentInChildren<TeleportationArea>().enabled = false;
        }
        for (int i = 0; i < SpawnedBlocks.Count; i++)
        {

            if (SpawnedBlocks[i] != null)
            {
                // CombineString reads the whole list itself, so every pass gives the same string.
                // For example, IDs "S", "N1" and "W{0}" at index 2 under dusk give "S N1 W2 RT0
                // TD1".
                CompleteSeed = CombineString(SpawnedBlocks[i].GetComponent<ObjectID>().GOID, " ") + " RT0" + Modifier2;
            }
        }
    }


    /// <summary>
    /// Joins the ObjectID of every placed block with the separator. Each ID is passed through
    /// string.Format with the block's index, so a "{0}" in an ID becomes that index.
    /// </summary>
    string CombineString(string ID1, string sep)
    {
        string[] string_array = new string[SpawnedBlocks.Count];
        for (int i = 0; i < SpawnedBlocks.Count; i++) string_array[i] = string.Format(SpawnedBlocks[i].GetComponent<ObjectID>().GOID, i);
        return string.Join(sep, string_array);
    }
}
