/*
 * Exercises the built track world by building a scene with `Run.Built`, loading a seed string of
 * track pieces with `Run.Load` and then advancing frames before asserting on what the scene holds.
 * The checks cover traffic cars, the crossing, scenery, terrain heights and the rendered screen.
 * `WithTraffic` is shared by the lane tests: it builds without traffic, loads the seed, turns on
 * spawning and runs one frame, so cars appear only after the track exists. Scene objects are
 * located by name or type, so each test depends on those names and on the object counts in its
 * seed.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Traffic, the crossing, scenery, terrain and the cameras' pictures.
public class WorldTests
{
    // A track from the seed with no cars on it, then the frame in which its cars spawn.
    static TrackScene WithTraffic(string seed)
    {
        // Traffic is off here, so loading the seed places no cars before spawning is turned on
        // below.
        TrackScene scene = Run.Built(traffic: false);
        Run.Load(scene, seed);
        scene.WayPoints.CanSpawnCar = true;
        // One frame lets the waypoints spawn their cars.
        Run.Frames(1);
        return scene;
    }

    [Fact]
    public void CarsDriveTheLaneAndAreCarriedThroughTheDrain()
    {
        TrackScene scene = WithTraffic("Start Straight Drain Straight Finish TD1");
        Assert.Equal(GameObject.Find("LinePoint").transform, scene.WayPoints.StartingPoints[0]);
        TrafficAI[] cars = Object.FindObjectsOfType<TrafficAI>();
        Assert.Equal(4, cars.Count(c => !c.IsOncoming));
        Assert.Equal(3, cars.Count(c => c.IsOncoming));
        // After that frame every waypoint has switched `CanSpawnCar` off again, so cars spawn only
        // once.
        Assert.All(Object.FindObjectsOfType<WayPointID>(), w => Assert.False(w.CanSpawnCar));

        // Selects the single lane car within 2 units of z = 42.
        TrafficAI drainCar = cars.Single(c => !c.IsOncoming && Math.Abs(c.transform.position.z - 42) < 2);
        Run.Frames(20);
        // After 20 frames that car is at z = 59 or beyond, and its waypoint index is 4.
        Assert.True(drainCar.transform.position.z >= 59);
        Assert.Equal(4, drainCar.WaypointsIndex);

        // A car holds while any car is in its brake trigger
        CarTrigger brake = cars.First(c => c.IsOncoming).transform.parent.GetComponentInChildren<CarTrigger>();
        // A world point 5 units along the trigger's local forward axis and 0.75 up, inside the
        // trigger volume.
        Vector3 ahead = brake.transform.TransformPoint(new Vector3(0, 0.75f, 5));
        GameObject first = new GameObject("Car2"), second = new GameObject("Car3");
        first.AddComponent<BoxCollider>();
        second.AddComponent<BoxCollider>();
        first.transform.position = second.transform.position = ahead;
        Run.Frames(1);
        second.transform.position = ahead + Vector3.up * 50;
        // Only the second box has left, so the first is still inside and braking must stay on.
        Run.Frames(1);
        Assert.True(brake.IsBraking);
        first.transform.position = ahead + Vector3.up * 50;
        // Once both boxes are gone, braking stops.
        Run.Frames(1);
        Assert.False(brake.IsBraking);

        // and drives on when the car ahead leaves the lane inside it
        Run.Until(() => cars.All(c => c == null));
    }

    [Fact]
    public void LaneCarsDriveThroughTurnsAndLeave()
    {
        WithTraffic("Start Straight Left Right Finish TD1");
        TrafficAI[] cars = Object.FindObjectsOfType<TrafficAI>().Where(c => !c.IsOncoming).ToArray();
        Run.Until(() => cars.All(c => c == null));
    }

    [Fact]
    public void OncomingCarsDriveBackToTheStartAndLeave()
    {
        WithTraffic("Start Straight Straight Finish TD1");
        // Selects the oncoming car that starts beyond z = 45.
        TrafficAI car = Object.FindObjectsOfType<TrafficAI>().Single(c => c.IsOncoming && c.transform.position.z > 45);
        Run.Frames(50);
        // After 50 frames its z lies between 35 and 45, so it has moved toward lower z.
        Assert.InRange(car.transform.position.z, 35, 45);
        Run.Until(() => car == null);
    }

    [Fact]
    public void CrossingCarsLoopAndSlowAndLightsSwap()
    {
        TrackScene scene = Run.Built(traffic: false);
        Run.Load(scene, "Start Crossing Finish TD1");
        CrossRoadCars crossing = Object.FindObjectOfType<CrossRoadCars>();
        Transform car = crossing.CarsPos[0], light = GameObject.Find("TrafficLight").transform, crossLight = GameObject.Find("CrossLight").transform;
        float z = car.localPosition.z, lightY = light.position.y, crossLightY = crossLight.position.y;
        Run.Frames(100);
        // In 100 frames the car moved 20 units back along its local z, compared to one decimal
        // place.
        Assert.Equal(z - 20, car.localPosition.z, 1);

        // Places the player 6 units ahead of the car and 1 unit up.
        scene.Player.transform.position = car.position + car.forward * 6 + Vector3.up;
        Run.Frames(10);
        Assert.Equal(1, crossing.CarSpeed);

        // After 410 more frames the traffic light has risen 20 units and the cross light has
        // dropped 20, checked to two decimals.
        Run.Frames(410);
        Assert.Equal(lightY + 20, light.position.y, 2);
        Assert.Equal(crossLightY - 20, crossLight.position.y, 2);
    }

    [Fact]
    public void SceneryMovesAndFollows()
    {
        TrackScene scene = Run.Built(traffic: false);
        // Before any seed is loaded, the finish sits under `RoomParent`.
        Assert.Equal("RoomParent", Object.FindObjectOfType<FinishID>().transform.parent.name);
        Run.Load(scene, "Start Park Finish TD1");
        Run.Press("w");
        Run.Frames(100);
        // Holding "w" for 100 frames turns the wheel past 15 degrees.
        Assert.True(GameObject.Find("Wheel").transform.localEulerAngles.x > 15);
        Transform[] trees = GameObject.Find("Trees").transform.Cast<Transform>().ToArray();
        Vector3[] black = { new Vector3(-8, 0, 22), new Vector3(8, 0, 22), new Vector3(-6, 0, 30) };
        // Both sides are sorted by x, so the order of the tree children does not matter.
        Assert.Equal(black.OrderBy(p => p.x), trees.Select(t => t.position).OrderBy(p => p.x));
        Assert.All(trees, t => Assert.InRange(t.localScale.x, 0.8f, 2f));
        Assert.Equal(scene.MainCamera.transform.position, GameObject.Find("FollowCamera").transform.position);
        Assert.Equal(new Vector3(0, 10, 5), GameObject.Find("FollowPlayer").transform.position);
    }

    [Fact]
    public void TerrainHeightsFollowTheDepthPicture()
    {
        TrackScene scene = Run.Built(traffic: false);
        scene.Morphing.UpdateHeightMap();
        // Reads a 33 by 33 block of heights from the origin and flattens it into 1089 values.
        float[] heights = scene.Morphing.LevelTerrain.terrainData.GetHeights(0, 0, 33, 33).Cast<float>().ToArray();
        // One height must equal 0.7 to the ninth power within 1e-4, and another must be exactly
        // zero.
        Assert.Contains(heights, h => Math.Abs(h - Math.Pow(0.7, 9)) < 1e-4);
        Assert.Contains(heights, h => h == 0);
        Assert.Equal(32, scene.Morphing.testImage.texture.width);
        Assert.Equal(new Vector3(5000, 750, 5000), scene.Morphing.LevelTerrain.terrainData.size);
    }

    [Fact]
    public void BlurredPictureReachesTheScreen()
    {
        TrackScene scene = Run.Built(traffic: false);
        scene.Intro.enabled = false;
        scene.MainCamera.transform.position = new Vector3(0, 50, 10);
        // A pitch of 90 degrees points the camera straight down from a height of 50.
        scene.MainCamera.transform.eulerAngles = new Vector3(90, 0, 0);
        Run.Frames(1);
        Assert.Equal(16, Graphics.screen.width);
        // Pixel (8, 8), the centre of the 16-wide screen, has a grayscale of 0.95 to three
        // decimals.
        Assert.Equal(0.95f, Graphics.screen.GetPixel(8, 8).grayscale, 3);
    }
}
