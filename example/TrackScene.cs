// The game's part: builds the placeholder scene that the mod's scripts run in. The pieces are blank: only the
// objects, names, tags, children, components and field values that the scripts look up.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The constructor does all the work. It makes each object through Make, which records it in
/// Objects, and then wires the scripts to one another by setting their fields. Objects are created
/// in the order of the Make calls.
/// </summary>
public class TrackScene
{
    // The pieces by GOID; TrackPieces[0] is the start.
    public static readonly string[] PieceNames = { "Start", "Straight", "Left", "Right", "Crossing", "Drain", "Park", "Ramp", "Hill", "Finish" };

    // Every object built here by name (the first of a name), inactive ones too.
    public readonly Dictionary<string, GameObject> Objects = new Dictionary<string, GameObject>();
    /// <summary>
    /// The piece templates by name, each a child of the inactive Prefabs object.
    /// </summary>
    public readonly Dictionary<string, GameObject> Pieces = new Dictionary<string, GameObject>();
    public readonly PreCalculate PreCalculate;
    public readonly AllWayPoints WayPoints;
    public readonly Client Client;
    public readonly EventTimer Timer;
    public readonly PauseDetection Pause;
    public readonly CreationEnabler Enabler;
    public readonly TrackCreation Creation;
    public readonly IntroCamera Intro;
    public readonly TerrainMorphing Morphing;
    public readonly Camera MainCamera;
    public readonly GameObject Player;

    public TrackScene()
    {
        // Empties the scene before anything is built.
        SceneManager.Clear();
        GameObject prefabs = Make("Prefabs");
        // Kept inactive, so the pieces, the tree and the cars under it serve as templates to copy
        // from.
        prefabs.SetActive(false);
        foreach (string name in PieceNames)
        {
            Pieces[name] = Piece(name, prefabs);
        }
        // Finish has no RoomBehavior, so the null filter skips it. Every other piece gets the same
        // lists, in the order given and with duplicates kept, e.g. four Straights among the eight
        // straight rooms.
        foreach (RoomBehavior room in Pieces.Values.Select(p => p.GetComponent<RoomBehavior>()).Where(r => r != null))
        {
            room.AllStraightRooms = Of("Straight", "Straight", "Crossing", "Drain", "Park", "Straight", "Straight", "Ramp");
            room.AllLeftTurns = Of("Left");
            room.AllRightTurns = Of("Right");
            room.AllHillRoads = Of("Hill", "Straight");
            room.AllCrossSections = Of("Crossing");
            room.AllFinishRooms = Of("Finish");
            room.AllStartingRooms = Of("Start");
        }
        GameObject tree = Make("Tree", prefabs);
        tree.AddComponent<RandomScale>();
        // Trees is the child that Piece made inside the Park piece, so this line works only after
        // the pieces exist.
        Objects["Trees"].GetComponent<TreePlacer>().TreePrefab = tree;
        GameObject[] cars = { Car(1, prefabs), Car(2, prefabs), Car(3, prefabs) };

        Make("RoomParent");
        // One copy of the start piece, placed at the origin.
        Object.Instantiate(Pieces["Start"], Vector3.zero, Quaternion.identity);
        // The editor's switch runs before the track builder, so that Shift+R in the editor leaves it
        GameObject enabler = Make("CreationEnabler");
        GameObject precalculate = Make("Precalculate");
        PreCalculate = precalculate.AddComponent<PreCalculate>();
        WayPoints = precalculate.AddComponent<AllWayPoints>();
        WayPoints.StartingPoints = new Transform[1];
        WayPoints.OncomingStartingPoints = new Transform[1];
        WayPoints.CarPrefabs = cars;

        // The HUD, the pause menu with the seed menu inside, and the editor's canvas
        GameObject hud = Make("HUD");
        GameObject pauseMenu = Make("PauseMenu");
        // The pause menu starts hidden, and the seed menu built inside it is hidden with it.
        pauseMenu.SetActive(false);
        GameObject seedMenu = Make("SeedMenu", pauseMenu);
        GameObject editorMenu = Make("EditorMenu");
        editorMenu.SetActive(false);

        // The same three materials and two lights go to both TrackCreation and PreCalculate, so a
        // change made through either is seen by the other.
        var dusk = new Material { name = "Dusk" };
        var night = new Material { name = "Night" };
        var water = new Material { name = "Water" };
        GameObject duskLight = Make("DuskLight");
        duskLight.AddComponent<Light>();
        GameObject nightLight = Make("NightLight");
        nightLight.AddComponent<Light>();
        GameObject waterPlane = Make("Water");

        Client = Make("Client").AddComponent<Client>();
        Client.ip = "127.0.0.1";
        // Ten Text fields, Seed1 to Seed10, under the seed menu.
        Client.Seedbuttons = Enumerable.Range(1, 10).Select(i => Ui<Text>("Seed" + i, seedMenu)).ToArray();
        Client.Rtimer = Ui<InputField>("RefreshTimer", seedMenu);
        Client.m_PreCal = PreCalculate;

        GameObject editorCamera = Make("EditorCamera");
        editorCamera.SetActive(false);
        // ZoomCamera is the editor camera's first child, 30 units behind it; the GetChild(0) below
        // depends on that.
        Make("ZoomCamera", editorCamera, 0, 0, -30).AddComponent<Camera>();
        GameObject creation = Make("TrackCreation");
        // The editor object starts inactive.
        creation.SetActive(false);
        Creation = creation.AddComponent<TrackCreation>();
        Creation.EditorCamera = editorCamera.transform;
        Creation.ZoomableCamera = editorCamera.transform.GetChild(0);
        Creation.StartBlock = Pieces["Start"];
        Creation.NarrowRoads = Blocks("Straight", "Left", "Right", "Finish");
        Creation.WideRoads = Blocks("Crossing", "Straight");
        Creation.DrainageDitch = Blocks("Drain");
        Creation.NarrowDrain = Blocks("Drain", "Straight");
        Creation.Tunnels = Blocks("Straight");
        Creation.Pipes = Blocks("Drain");
        Creation.Forest = Blocks("Park");
        Creation.BossJumps = Blocks("Ramp", "Hill", "Finish");
        Creation.SeedOutput = Ui<InputField>("SeedOutput", editorMenu);
        Creation.TimeButton = Ui<Text>("TimeButton", editorMenu);
        Creation.BlockTypeSelect = Ui<Dropdown>("BlockType", editorMenu);
        Creation.TimeofDay1 = dusk;
        Creation.TimeofDay2 = night;
        Creation.WaterMaterial = water;
        Creation.Light1 = duskLight;
        Creation.Light2 = nightLight;
        // WaterGroup is a non-public field, so it is set through reflection; if the field were
        // absent, GetField would give null and SetValue would throw.
        typeof(TrackCreation).GetField("WaterGroup", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Creation, waterPlane.transform);

        PreCalculate.MaxRooms = 20;
        PreCalculate.TheRoomParent = Objects["RoomParent"];
        // Built from PieceNames, keeping its order.
        PreCalculate.TrackPieces = PieceNames.Select(n => Pieces[n]).ToArray();
        PreCalculate.textField = Ui<Text>("SeedText", seedMenu);
        PreCalculate.SpawnNumSettings = Ui<Text>("SeedLength", seedMenu);
        PreCalculate.GenSeedResults = Ui<InputField>("GenSeedResults", hud);
        PreCalculate.TheClient = Client;
        PreCalculate.TimeofDay1 = dusk;
        PreCalculate.TimeofDay2 = night;
        PreCalculate.WaterMaterial = water;
        PreCalculate.Light1 = duskLight;
        PreCalculate.Light2 = nightLight;
        PreCalculate.Water = waterPlane.transform;
        PreCalculate.TC = Creation;

        Timer = Make("EventTimer").AddComponent<EventTimer>();
        Timer.TimerString = Ui<InputField>("Timer", hud);
        Timer.Countdown = true;

        Pause = Make("PauseDetection").AddComponent<PauseDetection>();
        // The component goes onto the object made before Precalculate; only the component is added
        // now, once Pause exists to be handed to it.
        Enabler = enabler.AddComponent<CreationEnabler>();
        Pause.MenuCanvas = new[] { pauseMenu };
        Pause.SpawnerCamera = Make("SpawnerCamera");
        Pause.SpawnerCamera.AddComponent<Camera>();
        Pause.TrackEditorSwitch = Enabler;
        Enabler.EditorCamera = editorCamera;
        Enabler.PrimaryCanvas = seedMenu;
        Enabler.SecondaryCanvas = editorMenu;
        Enabler.AWP = WayPoints;
        Enabler.PreC = PreCalculate;
        Enabler.SeedMenu = Pause;
        Enabler.CreationObject = creation;

        // Tagged MainCamera, so Camera.main finds it; it starts 40 units up.
        GameObject mainCamera = Make("Main Camera", null, 0, 40, 0);
        mainCamera.tag = "MainCamera";
        MainCamera = mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<CameraBlur>();
        Intro = Make("IntroCamera").AddComponent<IntroCamera>();
        Intro.Precal = PreCalculate;
        Intro.WayPoints = WayPoints;

        // The depth camera looks down on the track into the texture that the terrain is shaped from
        GameObject depthCamera = Make("DepthCamera", null, 0, 300, 0);
        // A pitch of 90 degrees turns the camera's forward to point straight down.
        depthCamera.transform.eulerAngles = new Vector3(90, 0, 0);
        Camera depth = depthCamera.AddComponent<Camera>();
        // With a 32 x 32 target and an aspect of 1, the view is 400 x 400 units centred under the
        // camera, 12.5 units per pixel. A box top at y 0 is 300 away, so with the far plane at
        // 1000 its pixel reads 1 - 0.3 = 0.7.
        depth.orthographicSize = 200;
        // The target's size also sets the depth picture's size, here 32 x 32 rather than the
        // screen's 16 x 16.
        depth.targetTexture = new RenderTexture(32, 32, 24);
        depthCamera.AddComponent<CameraDepth>();
        Morphing = Make("TerrainMorphing").AddComponent<TerrainMorphing>();
        Morphing.DepthCamera = depth;
        Morphing.LevelTerrain = Make("Terrain").AddComponent<Terrain>();
        // A fresh TerrainData, whose heightmap reads all 0 until heights are set.
        Morphing.LevelTerrain.terrainData = new TerrainData();
        Morphing.RenderTextureHeight = depth.targetTexture;
        Morphing.testImage = Ui<RawImage>("HeightPreview", hud);

        Make("FollowCamera").AddComponent<FollowCamera>();
        Make("FollowPlayer").AddComponent<FollowPlayer>();

        // The player stands at (0, 1, 5) with a solid 1 x 2 x 1 box.
        Player = Make("Player_Human", null, 0, 1, 5);
        Box(Player, Vector3.zero, new Vector3(1, 2, 1), false);
        GameObject joint = Player;
        // Each name becomes a child of the one before, so Spotlight ends five levels under Player
        // and carries the bike light that ShowWorld reports.
        foreach (string name in new[] { "BikeModel", "root_Jnt", "Frame_Jnt", "steer_Jnt", "Spotlight" })
        {
            joint = Make(name, joint);
        }
        joint.AddComponent<Light>();
    }

    /// <summary>
    /// With no parent the object sits at the root, and the position is local to the parent. TryAdd
    /// keeps the first object of a name, so of the many WayPoint objects only the Straight piece's
    /// is in Objects.
    /// </summary>
    GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var made = new GameObject(name);
        made.transform.SetParent(parent?.transform);
        made.transform.localPosition = new Vector3(x, y, z);
        Objects.TryAdd(name, made);
        return made;
    }

    T Ui<T>(string name, GameObject parent) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    static void Box(GameObject owner, Vector3 center, Vector3 size, bool isTrigger)
    {
        BoxCollider box = owner.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = isTrigger;
    }

    /// <summary>
    /// The named templates, cast to Object for the RoomBehavior lists.
    /// </summary>
    Object[] Of(params string[] names)
    {
        return names.Select(n => (Object)Pieces[n]).ToArray();
    }

    GameObject[] Blocks(params string[] names)
    {
        return names.Select(n => Pieces[n]).ToArray();
    }

    // A 20 x 20 tile entered at its origin along +z; the lane keeps right (+x), the oncoming lane left.
    GameObject Piece(string name, GameObject prefabs)
    {
        GameObject piece = Make(name, prefabs);
        piece.AddComponent<ObjectID>().GOID = name;
        piece.AddComponent<MeshRenderer>();
        bool sloped = name == "Ramp" || name == "Hill";
        float height = sloped ? -5 : 0;
        float turn = name == "Left" ? -1 : name == "Right" ? 1 : 0;
        // Both kinds of box top out at y 0: a flat tile's 1-high box centred at -0.5 spans -1 to
        // 0, and a sloped one's 6-high box centred at -3 spans -6 to 0.
        Box(piece, new Vector3(0, sloped ? -3 : -0.5f, 10), new Vector3(20, sloped ? 6 : 1, 20), false);
        // Exit point for the next piece: (0, 0, 20) facing ahead on straight tiles, (-10, 0, 10)
        // turned -90 degrees on Left, and (10, 0, 10) turned 90 degrees on Right. Ramp and Hill
        // exit 5 lower, at (0, -5, 20).
        Make("SnapPoint", piece, 10 * turn, height, turn == 0 ? 20 : 10).transform.localEulerAngles = new Vector3(0, 90 * turn, 0);
        // One unit below the exit height: y -1 on flat tiles and -6 on Ramp and Hill.
        Make("TerrainPos", piece, 0, height - 1, 10);
        if (name != "Finish")
        {
            RoomBehavior room = piece.AddComponent<RoomBehavior>();
            // Turn direction is checked before slope; only Ramp and Hill become SloppedPiece.
            room.PieceType = room.StaticPieceType = turn < 0 ? RoomBehavior.TypeList.TurnLeftPiece
                : turn > 0 ? RoomBehavior.TypeList.TurnRightPiece
                : sloped ? RoomBehavior.TypeList.SloppedPiece : RoomBehavior.TypeList.StraightPiece;
        }
        if (name == "Start")
        {
            piece.tag = "GameController";
            CityStartingWaypoints line = piece.AddComponent<CityStartingWaypoints>();
            // One point per lane, 4 right and 4 left of the middle, halfway along the tile.
            line.StartlinePoints = new[] { Make("LinePoint", piece, 4, 0, 10).transform };
            line.OncomingStartlinePoints = new[] { Make("OncomingLinePoint", piece, -4, 0, 10).transform };
            // A 20-wide trigger across the road near the start tile's exit, while the finish
            // trigger sits mid-tile.
            GameObject trigger = Make("StartTrigger", piece, 0, 0, 18);
            trigger.AddComponent<TimerTrigger>().IsFirstStartTrigger = true;
            Box(trigger, new Vector3(0, 1.5f, 0), new Vector3(20, 3, 2), true);
        }
        else if (name == "Finish")
        {
            piece.AddComponent<FinishID>();
            piece.AddComponent<SetRoomParent>();
            GameObject trigger = Make("FinishTrigger", piece, 0, 0, 10);
            trigger.AddComponent<TimerTrigger>().IsFinish = true;
            Box(trigger, new Vector3(0, 1.5f, 0), new Vector3(20, 3, 2), true);
        }
        else
        {
            // Straight tiles put the lane point 4 right of the middle at mid-tile, and Drain puts
            // it at z 2; Ramp and Hill put it at y -2.5, halfway down. On Left the lane point is
            // mid-tile and the oncoming one sits near the entry at (-6, 0, 4); Right does the
            // reverse.
            Vector3 lane = turn < 0 ? new Vector3(0, 0, 10) : turn > 0 ? new Vector3(6, 0, 4) : new Vector3(4, height / 2, name == "Drain" ? 2 : 10);
            Vector3 oncoming = turn < 0 ? new Vector3(-6, 0, 4) : turn > 0 ? new Vector3(0, 0, 10) : new Vector3(-4, height / 2, 10);
            Make("WayPoint", piece, lane.x, lane.y, lane.z).AddComponent<WayPointID>();
            Make("OncomingWayPoint", piece, oncoming.x, oncoming.y, oncoming.z).AddComponent<OncomingWPID>();
        }
        if (name == "Crossing")
        {
            // The cross road is turned 90 degrees, so its local z runs along the tile's x.
            GameObject road = Make("CrossRoad", piece, 0, 0, 10);
            road.transform.localEulerAngles = new Vector3(0, 90, 0);
            CrossRoadCars crossing = piece.AddComponent<CrossRoadCars>();
            // Positions are in the cross road's frame: CrossCar1 at local (-3, 0, 30) maps to (30,
            // 0, 13) on the tile, 20 units past its right edge.
            crossing.CarsPos = new[] { CrossCar("CrossCar1", road, -3, 30, 180) };
            crossing.CarsPos2 = new[] { CrossCar("CrossCar2", road, -3, -20, 180) };
            crossing.OpposingCarsPos = new[] { CrossCar("CrossCar3", road, 3, -30, 0) };
            crossing.CarSpeed = crossing.CarSpeed2 = crossing.CarSpeed3 = 10;
            TrafficLightSwitcher lights = piece.AddComponent<TrafficLightSwitcher>();
            lights.NormalTrafficLights = new[] { Make("TrafficLight", piece, 10, 5, 0).transform };
            lights.CrossRoadTrafficLights = new[] { Make("CrossLight", piece, -10, 5, 20).transform };
        }
        if (name == "Drain")
        {
            // A second lane point at z 18, 16 units past the first at z 2; the teleport spot lies
            // between them at z 8, and DrainageEnd is just past it at z 19.
            Make("WayPoint2", piece, 4, 0, 18).AddComponent<WayPointID>();
            piece.AddComponent<TeleportationArea>().TeleportationSpot1 = Make("Spot", piece, 4, 0, 8);
            Make("DrainageEnd", piece, 4, 0, 19);
            piece.AddComponent<NavMeshLink>();
        }
        if (name == "Park")
        {
            Make("Wheel", piece, 8, 10, 10).AddComponent<FerrisWheel>();
            GameObject trees = Make("Trees", piece);
            MeshFilter filter = trees.AddComponent<MeshFilter>();
            // Of the six vertices at y 0, three are white, (-8, 0, 18), (8, 0, 18) and (6, 0, 10),
            // and the rest are black.
            filter.sharedMesh = new Mesh
            {
                name = "ParkMesh",
                vertices = new[] { new Vector3(-8, 0, 2), new Vector3(-8, 0, 18), new Vector3(8, 0, 2), new Vector3(8, 0, 18), new Vector3(-6, 0, 10), new Vector3(6, 0, 10) },
                colors = new[] { Color.black, Color.white, Color.black, Color.white, Color.black, Color.white }
            };
            TreePlacer placer = trees.AddComponent<TreePlacer>();
            placer.BlockMesh = filter;
            placer.MaxTrees = 3;
        }
        return piece;
    }

    Transform CrossCar(string name, GameObject road, float x, float z, float yaw)
    {
        GameObject car = Make(name, road, x, 0, z);
        car.transform.localEulerAngles = new Vector3(0, yaw, 0);
        // The same solid 2 x 1.5 x 4 box as a traffic car body, resting on the ground.
        Box(car, new Vector3(0, 0.75f, 0), new Vector3(2, 1.5f, 4), false);
        return car.transform;
    }

    // A traffic car: child(0) holds the agent, child(1) the body with a brake trigger ahead of it.
    GameObject Car(int number, GameObject prefabs)
    {
        GameObject car = Make("TrafficCar" + number, prefabs);
        // TrafficAI finds the agent with GetChild(0) and AllWayPoints finds the TrafficAI with
        // GetChild(1), so these two Make calls must stay in this order.
        Make("Agent", car).AddComponent<NavMeshAgent>().speed = 10;
        GameObject body = Make("Car" + number, car);
        body.AddComponent<Rigidbody>();
        Box(body, new Vector3(0, 0.75f, 0), new Vector3(2, 1.5f, 4), false);
        body.AddComponent<TrafficAI>();
        GameObject brake = Make("BrakeTrigger", body);
        brake.AddComponent<CarTrigger>();
        // The trigger box is 5 ahead along the body's z and spans 3 to 7 in front, just past the
        // body's own box, which ends at 2.
        Box(brake, new Vector3(0, 0.75f, 5), new Vector3(2, 1.5f, 4), true);
        return car;
    }
}
