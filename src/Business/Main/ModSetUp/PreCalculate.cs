/*
 * Builds a track out of room prefabs, encodes the rooms as a space-separated seed string, and
 * rebuilds a track from such a seed. Each frame, Update places seed rooms one after another at the
 * previous room's SnapPoint. It also rescans the scene's ObjectIDs until a FinishID room turns up,
 * then freezes that list, applies a time-of-day lighting preset, and publishes the seed to the UI
 * and the Client. Seed tokens RT0, TD1 and TD2 are modifiers, not rooms. A reset destroys every
 * room and respawns the first track piece; it runs on left shift plus R after generation, or when
 * a finish block has waited over a second without a finished seed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.Linq;
using ModTool.Interface;
using UnityEngine.SceneManagement;
using Text = UnityEngine.UI.Text;
using Object = System.Object;
using UnityEngine.AI;

/// <summary>
/// The GameObject also needs an AllWayPoints component, because an RT0 seed calls
/// GetComponent&lt;AllWayPoints&gt;() on it.
/// </summary>
public class PreCalculate : ModBehaviour
{
    /// <summary>
    /// True to run this script
    /// </summary>
    public bool PrecalculateBool = true;
    /// <summary>
    /// When true, each reset sets PrecalculateBool back to true.
    /// </summary>
    public bool PreCalculateOnReset = false;
    /// <summary>
    /// The max rooms that will spawn (50)
    /// </summary>
    [Header("Max rooms to spawn")]
    public int MaxRooms = 50;
    /// <summary>
    /// The max rooms that will spawn, plus the start and finish room
    /// </summary>
    [Space(10)]
    public int CurrMaxRooms;
    [Header("All rooms to spawn")]
    public string[] AllGOIds;
    /// <summary>
    /// Refilled from RoomBehaviors under TheRoomParent every frame while GeneratedSeed is false;
    /// Update gives each entry with no SpawnedRoom this GameObject as its SpawnedRoom.
    /// </summary>
    public List<RoomBehavior> SpawnedRooms = new List<RoomBehavior>();
    /// <summary>
    /// Refilled with every ObjectID in the scene and reversed while GeneratedSeed is false; its
    /// GOIDs become the seed tokens in this order.
    /// </summary>
    public List<ObjectID> SpawnedRoomIds = new List<ObjectID>();
    /// <summary>
    /// The timer between spawning the rooms
    /// </summary>
    [Space(10)]
    public float SpawnTimer;
    // The room Parent
    // This parents all of the rooms, so they are all grouped in the hierarchy
    public GameObject TheRoomParent;

    // The starting room that the bike spawns in
    // Helpful for knowing if you are at the start or not
    public GameObject StartingRoom;

    [Header("Seed Stuff")]
    // The seed containing all the information about what track pieces spawned
    public string Seed;

    // True when the seed has been found
    // Prefer to have this as false
    // True means you just got the seed from a already generated track
    // It stops generating as well
    public bool FullSeed = false;

    /// <summary>
    /// Set once a FinishID room is found in the scan; while true the room lists stop refreshing, so
    /// the seed no longer changes.
    /// </summary>
    public bool GeneratedSeed = false;

    /// <summary>
    /// Set by CreateFromSeedV2 and cleared on reset.
    /// </summary>
    public bool GenerateFromSeed = false;

    /// <summary>
    /// Tokens of the seed being loaded; entry 0 is the starting piece, which CreateFromSeedV2
    /// spawns directly.
    /// </summary>
    public List<string> SeedArray = new List<string>();

    /// <summary>
    /// Recomputed each frame from Seed, so the bike light can react to a TD2 token in a generated
    /// track.
    /// </summary>
    public List<string> GeneratedSeedArray = new List<string>();

    // Prefabs that everything spawns from
    public GameObject[] TrackPieces;

    // Seed Input for user input
    public string SeedInput= string.Empty;

    GameObject SpawnedTP;

    public Text textField;

    public Text SpawnNumSettings;

    public InputField GenSeedResults;

    public InputField SeedLoader;


    /// <summary>
    /// Position in SeedArray of the next token to spawn.
    /// </summary>
    public int CurrSeedArrayIndex = 0;

    /// <summary>
    /// Out target for int.TryParse in SetMaxRooms; a failed parse sets it to 0 but leaves MaxRooms
    /// alone.
    /// </summary>
    public int number = 50;
    /// <summary>
    /// Cycles 1 to 10, one step per frame.
    /// </summary>
    public int RngChance = 0;

    public Client TheClient;

    /// <summary>
    /// Seconds spent with a FinishBlock set but no finished seed; above 1 it forces a reset.
    /// </summary>
    float FailTimer = 0f;

    /// <summary>
    /// Nothing in this class assigns it; the finish scan and FailTimer only run while it is
    /// non-null, and resets and seed loads clear it.
    /// </summary>
    public GameObject FinishBlock;

    /// <summary>
    /// The last room placed from the seed; the next room snaps to its SnapPoint.
    /// </summary>
    GameObject CurrentSpawnedRoom;
    GameObject PreviousSpawnedRoom;

    /// <summary>
    /// True while Update is still spawning rooms from SeedArray.
    /// </summary>
    bool SpawnFromSeedV2 = false;
    public Material TimeofDay1;
    public Material TimeofDay2;
    public Material WaterMaterial;
    public GameObject Light1;
    public GameObject Light2;


    public Transform Water;
    public TrackCreation TC;
    /// <summary>
    /// True picks the TD1 preset and false the TD2 preset; it decides Modifier2.
    /// </summary>
    bool TimeOfDay = true;
    private Light bikeLight;
    /// <summary>
    /// Drawn from 0 to 6 each frame; values 0 to 5 give the TD1 preset and 6 gives TD2, a 1 in 7
    /// chance.
    /// </summary>
    private int TimeRandomizer;

    /// <summary>
    /// " RT0" when the loaded seed has RT0; appended to the generated seed along with Modifier2.
    /// </summary>
    string Modifier1;
    string Modifier2;

    /// <summary>
    /// Every NavMeshLink found by the last LinkFixer run.
    /// </summary>
    private List<NavMeshLink> AllLinks = new List<NavMeshLink>();
    public void Start()
    {
        // Leaves room for the start and finish pieces on top of MaxRooms.
        CurrMaxRooms = MaxRooms + 2;
    }

    public void SetMaxRooms()
    {
        // The new value only reaches CurrMaxRooms at the next reset.
        if (int.TryParse(SpawnNumSettings.text, out number))
        {
            MaxRooms = number;
        }
    }
    public void ManualSeed()
    {
        // Clears SeedInput before copying the text field, then starts seed spawning.
        SeedInput = string.Empty;
        SeedInput = textField.text;
        CreateFromSeedV2();
    }

    public void CreateFromSeedV2()
    {
        TC.SpawnedBlocks.Clear();
        // Fewer than two tokens does nothing beyond clearing TC.SpawnedBlocks, because a seed
        // needs at least the starting piece and one more.
        if (SeedInput.Split(' ').ToList().Count >= 2)
        {
            CurrSeedArrayIndex = 0;
            GenerateFromSeed = true;
            GeneratedSeed = false;
            // Starts at 1 because token 0 is TrackPieces[0], which is spawned a few lines below.
            CurrSeedArrayIndex = 1;
            foreach (ObjectID roomId in SpawnedRoomIds)
            {
                Destroy(roomId.gameObject);
            }
            // Clears both the rooms found through their ObjectIDs and anything left under
            // RoomParent before the new starting piece is placed.
            foreach (Transform spawned in GameObject.Find("RoomParent").transform)
            {
                Destroy(spawned.gameObject);
            }
            FinishBlock = null;
            StartingRoom = Instantiate(TrackPieces[0], Vector3.zero, Quaternion.identity);
            StartingRoom.GetComponent<RoomBehavior>().enabled = false;
            CurrMaxRooms = SeedArray.Count;
            PreviousSpawnedRoom = StartingRoom;
            CurrentSpawnedRoom = StartingRoom;
            SpawnFromSeedV2 = true;
            // Update reads this list from the next frame on, with SpawnFromSeedV2 now set.
            SeedArray = SeedInput.Split(' ').ToList();
        }
    }
    private void Update()
    {

        // Walks the player's bike rig down to its Spotlight and switches it on only when either
        // seed list has TD2.
        if (GameObject.Find("Player_Human") != null)
        {
            bikeLight = GameObject.Find("Player_Human").transform.Find("BikeModel")
                .transform.Find("root_Jnt")
                .transform.Find("Frame_Jnt")
                .transform.Find("steer_Jnt")
                .transform.Find("Spotlight").GetComponent<Light>();
            if (SeedArray.Contains("TD2") || GeneratedSeedArray.Contains("TD2"))
            {
                bikeLight.enabled = true;
            }
            else
            {
                bikeLight.enabled = false;
            }

        }
        if (SpawnFromSeedV2)
        {
            // Each prefab keeps spawning while it matches the current token, so runs of the same
            // id all place in one pass. A token whose prefab comes earlier in TrackPieces waits
            // for the next frame. For example, with TrackPieces [A, B, C] and seed "S B A C",
            // frame one places B and frame two places A then C.
            foreach (GameObject go in TrackPieces)
            {
                // RT0, TD1 and TD2 are never consumed here, so once the index reaches one,
                // spawning only ends through the FinishID check below.
                while (go.GetComponent<ObjectID>().GOID == SeedArray[CurrSeedArrayIndex] && SeedArray[CurrSeedArrayIndex] != "RT0" && SeedArray[CurrSeedArrayIndex] != "TD1" && SeedArray[CurrSeedArrayIndex] != "TD2")
                {
                    PreviousSpawnedRoom = CurrentSpawnedRoom;
                    // A previous room with no SnapPoint leaves CurrentSpawnedRoom unchanged.
                    if (PreviousSpawnedRoom.transform.Find("SnapPoint") != null)
                    {
                        CurrentSpawnedRoom = Instantiate(go, PreviousSpawnedRoom.transform.Find("SnapPoint").position, PreviousSpawnedRoom.transform.Find("SnapPoint").rotation);
                    }
                    if (CurrentSpawnedRoom.GetComponent<RoomBehavior>() != null)
                    {
                        CurrentSpawnedRoom.GetComponent<RoomBehavior>().enabled = false;
                    }
                    CurrentSpawnedRoom.transform.SetParent(GameObject.Find("RoomParent").transform);
                    // On the last token spawning stops; break only leaves the while, so the
                    // remaining prefabs and modifier checks still run this frame.
                    if (CurrSeedArrayIndex != SeedArray.Count - 1)
                    {
                        CurrSeedArrayIndex += 1;
                    }
                    else
                    {
                        SpawnFromSeedV2 = false;
                        break;
                    }
                }
                // An RT0 seed turns off car spawning on AllWayPoints and keeps the RT0 token for
                // the regenerated seed.
                if (SeedArray.Contains("RT0"))
                {
                    GetComponent<AllWayPoints>().CanSpawnCar = false;
                    Modifier1 = " RT0";
                }
                else
                {
                    Modifier1 = "";
                }
                // A seed that has both TD1 and TD2, or neither, leaves the lighting untouched.
                if (SeedArray.Contains("TD1") && !SeedArray.Contains("TD2"))
                {
                    RenderSettings.skybox = TimeofDay1;
                    WaterMaterial.SetColor("_WaterFogColor", new Color(47.0f / 255.0f, 66.0f / 255.0f, 97.0f / 255.0f));
                    Color color;
                    if (ColorUtility.TryParseHtmlString("#8292BA", out color))
                        RenderSettings.ambientSkyColor = color;
                    Color color2;
                    if (ColorUtility.TryParseHtmlString("#9D8AA3", out color2))
                        RenderSettings.ambientEquatorColor = color2;
                    Color color3;
                    if (ColorUtility.TryParseHtmlString("#2A2733", out color3))
                        RenderSettings.ambientGroundColor = color3;

                    Light1.SetActive(true);
                    Light2.SetActive(false);
                    if (bikeLight != null)
                    {
                        bikeLight.enabled = false;
                    }
                    TimeOfDay = true;
                }
                if (SeedArray.Contains("TD2") && !SeedArray.Contains("TD1"))
                {
                    RenderSettings.skybox = TimeofDay2;

                    WaterMaterial.SetColor("_WaterFogColor", new Color(18.0f / 255.0f, 29.0f / 255.0f, 47.0f / 255.0f));
                    Color color;
                    if (ColorUtility.TryParseHtmlString("#1B2A49", out color))
                        RenderSettings.ambientSkyColor = color;
                    Color color2;
                    if (ColorUtility.TryParseHtmlString("#111F29", out color2))
                        RenderSettings.ambientEquatorColor = color2;
                    Color color3;
                    if (ColorUtility.TryParseHtmlString("#0C0B09", out color3))
                        RenderSettings.ambientGroundColor = color3;

                    Light1.SetActive(false);
                    Light2.SetActive(true);
                    if (bikeLight != null)
                    {
                        bikeLight.enabled = true;
                    }
                    TimeOfDay = false;
                }

                // Reaching a room with a FinishID ends seed spawning even if tokens remain.
                if (CurrentSpawnedRoom.GetComponent<FinishID>())
                {
                    SpawnFromSeedV2 = false;
                }
            }
        }

        // Counts only while a finish block exists but the scan has not yet found a finished track;
        // any other state zeroes it.
        if (!GeneratedSeed && FinishBlock != null)
        {
            FailTimer += Time.deltaTime;
        }
        else
        {
            FailTimer = 0;
        }
        // Mathf.Repeat wraps 10 to 0 before the increment, so the values run 1, 2, ..., 10, 1.
        RngChance = (int)Mathf.Repeat(RngChance, 10);
        RngChance += 1;
        StartingRoom = GameObject.FindWithTag("GameController");
        StartingRoom.name = "StartingLine";
        // Seed is rebuilt further down, so the UI and Client get the value from the previous
        // frame.
        GenSeedResults.text = Seed;
        TheClient.OutgoingSeed = Seed;
        // && binds tighter than ||, so the key combo needs GeneratedSeed, while a FailTimer above
        // one second resets on its own.
        if (Input.GetKey("left shift") && Input.GetKeyDown("r") && GeneratedSeed || FailTimer > 1f)
        {
            TC.SpawnedBlocks.Clear();
            SeedInput = string.Empty;
            SeedArray.Clear();
            // Sets up the variables again
            // Reset variables

            CurrMaxRooms = MaxRooms + 2;
            FinishBlock = null;
            Destroy(StartingRoom);
            foreach (Transform spawned in TheRoomParent.transform)
            {
                Destroy(spawned.gameObject);
            }
            // The fresh starting piece has its root RoomBehavior disabled; the one found by
            // GetComponentInChildren is enabled and its spawn flags cleared, so room generation
            // starts again.
            StartingRoom = Instantiate(TrackPieces[0], Vector3.zero, Quaternion.identity);
            StartingRoom.GetComponent<RoomBehavior>().enabled = false;
            StartingRoom.GetComponentInChildren<RoomBehavior>().enabled = true;
            StartingRoom.GetComponentInChildren<RoomBehavior>().CanSpawnRoom = true;
            StartingRoom.GetComponentInChildren<RoomBehavior>().SpawnedRoom = null;
            StartingRoom.GetComponentInChildren<RoomBehavior>().EnteredRoom = false;
            StartingRoom.GetComponentInChildren<RoomBehavior>().NewSpawnedRoom = false;
            GenerateFromSeed = false;
            GeneratedSeed = false;
            FullSeed = false;
            FailTimer = 0;
            if (PreCalculateOnReset == true)
            {
                PrecalculateBool = true;
            }

        }

        if (TheRoomParent == null)
        {
            TheRoomParent = GameObject.Find("RoomParent");
        }

        // Once GeneratedSeed is true these lists freeze, which keeps the seed fixed for the
        // finished track.
        if (!GeneratedSeed)
        {
            SpawnedRooms = TheRoomParent.GetComponentsInChildren<RoomBehavior>().ToList();
            SpawnedRoomIds = FindObjectsOfType(typeof(ObjectID)).OfType<ObjectID>().ToList();
        }

        GeneratedSeedArray = Seed.Split(' ').ToList();

        if (!GeneratedSeed)
        {

            // Seed generating and parsing
            SpawnedRoomIds.Reverse();
        }

        // Random.Range with ints excludes the upper bound, giving 0 to 6.
        TimeRandomizer = Random.Range(0, 7);

        // Nothing here runs until FinishBlock is set. The first ObjectID with a FinishID child
        // sets GeneratedSeed, so LinkFixer and the lighting choice run once per generation.
        for (int i = 0; i < SpawnedRoomIds.Count; i++)
        {
            if (FinishBlock != null)
            {
                if (!GeneratedSeed)
                {
                    if (SpawnedRoomIds[i].GetComponentInChildren<FinishID>())
                    {
                        StartCoroutine(LinkFixer());
                        // The random time of day is skipped for seed-spawned tracks and for seeds
                        // that carry TD1 or TD2, so a loaded seed keeps its stored lighting.
                        if (TimeRandomizer <= 5 && !SpawnFromSeedV2 && !SeedArray.Contains("TD1") && !SeedArray.Contains("TD2"))
                        {
                            RenderSettings.skybox = TimeofDay1;
                            WaterMaterial.SetColor("_WaterFogColor", new Color(47.0f / 255.0f, 66.0f / 255.0f, 97.0f / 255.0f));
                            Color color;
                            if (ColorUtility.TryParseHtmlString("#8292BA", out color))
                                RenderSettings.ambientSkyColor = color;
                            Color color2;
                            if (ColorUtility.TryParseHtmlString("#9D8AA3", out color2))
                                RenderSettings.ambientEquatorColor = color2;
                            Color color3;
                            if (ColorUtility.TryParseHtmlString("#2A2733", out color3))
                                RenderSettings.ambientGroundColor = color3;

                            Light1.SetActive(true);
                            Light2.SetActive(false);
                            if (bikeLight != null)
                            {
                                bikeLight.enabled = false;
                            }
                            TimeOfDay = true;
                        }
                        if (TimeRandomizer > 5 && !SpawnFromSeedV2 && !SeedArray.Contains("TD1") && !SeedArray.Contains("TD2"))
                        {
                            RenderSettings.skybox = TimeofDay2;

                            WaterMaterial.SetColor("_WaterFogColor", new Color(18.0f / 255.0f, 29.0f / 255.0f, 47.0f / 255.0f));
                            Color color;
                            if (ColorUtility.TryParseHtmlString("#1B2A49", out color))
                                RenderSettings.ambientSkyColor = color;
                            Color color2;
                            if (ColorUtility.TryParseHtmlString("#111F29", out color2))
                                RenderSettings.ambientEquatorColor = color2;
                            Color color3;
                            if (ColorUtility.TryParseHtmlString("#0C0B09", out color3))
                                RenderSettings.ambientGroundColor = color3;

                            Light1.SetActive(false);
                            Light2.SetActive(true);
                            if (bikeLight != null)
                            {
                                bikeLight.enabled = true;
                            }
                            TimeOfDay = false;
                        }
                    }
                }
                if (SpawnedRoomIds[i].GetComponentInChildren<FinishID>() && !GeneratedSeed)
                {
                    GeneratedSeed = true;
                    // Puts the water at the height of the TerrainPos of the last room in the
                    // reversed list.
                    Water.position = new Vector3(0, SpawnedRoomIds[SpawnedRoomIds.Count - 1].transform.Find("TerrainPos").transform.position.y, 0);
                }

            }
        }
        // Before generation finishes Modifier2 stays empty, so a partial seed carries no
        // time-of-day token.
        if (TimeOfDay == true && GeneratedSeed)
        {
            Modifier2 = " TD1";
        }
        else if (TimeOfDay == false && GeneratedSeed)
        {
            Modifier2 = " TD2";
        }
        else if(GeneratedSeed == false)
        {
            Modifier2 = "";
        }
        // Each pass writes the same joined string, so the result equals one call. For example, ids
        // S, A, F with Modifier1 empty and TimeOfDay true give "S A F TD1". An empty list leaves
        // Seed unchanged.
        for (int i = 0; i < SpawnedRoomIds.Count; i++)
        {
            Seed = CombineString(SpawnedRoomIds[i].GOID, " ") + Modifier1 + Modifier2;

        }

        for (int i = 0; i < SpawnedRooms.Count; i++)
        {
            if (SpawnedRooms[i].SpawnedRoom == null)
            {
                SpawnedRooms[i].SpawnedRoom = gameObject;
            }
        }

        // Stops precalculation once the RoomParent holds MaxRooms rooms or more.
        if (SpawnedRooms.Count >= MaxRooms)
        {
            PrecalculateBool = false;
        }
    }

    /// <summary>
    /// Ignores ID1 and joins the GOID of every entry in SpawnedRoomIds with sep.
    /// </summary>
    private string CombineString(string ID1, string sep)
    {
        string[] parts = new string[SpawnedRoomIds.Count];
        // Each GOID is used as a format string with the index as its argument, so an id containing
        // {0} would get the index put in.
        for (int i = 0; i < SpawnedRoomIds.Count; ++i) parts[i] = string.Format(SpawnedRoomIds[i].GOID, i);
        return string.Join(sep, parts);
    }


    /// <summary>
    /// Disables every NavMeshLink and re-enables it at least a frame later, so each link registers
    /// again at the rooms' current positions.
    /// </summary>
    IEnumerator LinkFixer()
    {
        AllLinks = FindObjectsOfType(typeof(NavMeshLink)).OfType<NavMeshLink>().ToList();
        foreach (NavMeshLink link in AllLinks)

        {
            link.enabled = false;
        }
        yield return new WaitForSeconds(0.01f);
        foreach (NavMeshLink link in AllLinks)
        {
            link.enabled = true;
        }
    }
}
