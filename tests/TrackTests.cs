using System.Linq;
using UnityEngine;
using Xunit;

// Random tracks, their length, seeds typed in and seeds from the server.
public class TrackTests
{
    static ObjectID[] Rooms()
    {
        return Object.FindObjectsOfType<ObjectID>().Reverse().ToArray();
    }

    [Fact]
    public void RandomTrackIsBuiltAndShownAsItsSeed()
    {
        // The room parent left unassigned in the scene is looked up by name
        var scene = new TrackScene();
        scene.PreCalculate.MaxRooms = 8;
        scene.PreCalculate.TheRoomParent = null;
        Run.Until(() => scene.PreCalculate.GeneratedSeed);
        Run.Frames(2);
        ObjectID[] rooms = Rooms();
        string[] seed = scene.PreCalculate.GenSeedResults.text.Split(' ');
        Assert.Equal(rooms.Select(r => r.GOID).Append(seed.Last()), seed);
        Assert.Equal("Start", seed[0]);
        Assert.Equal("Finish", rooms.Last().GOID);
        Assert.Contains(seed.Last(), new[] { "TD1", "TD2" });
        for (int i = 1; i < rooms.Length; i++)
        {
            Assert.Equal(rooms[i - 1].transform.Find("SnapPoint").position, rooms[i].transform.position);
        }
        Assert.Equal(rooms.Last().transform.Find("TerrainPos").position.y, scene.PreCalculate.Water.position.y);
        Assert.Equal(seed.Last() == "TD1", scene.Objects["DuskLight"].activeSelf);
        Assert.Equal(seed.Last() == "TD2", scene.Objects["Spotlight"].GetComponent<Light>().enabled);

        Run.Press("left shift", "r");
        Assert.False(scene.PreCalculate.GeneratedSeed);
        Run.Until(() => scene.PreCalculate.GeneratedSeed);
        Assert.All(rooms, r => Assert.True(r == null));
    }

    [Fact]
    public void LengthFieldSetsTheNextTracksLength()
    {
        TrackScene scene = Run.Built();
        scene.PreCalculate.SpawnNumSettings.text = "12";
        scene.PreCalculate.SetMaxRooms();
        Run.Press("left shift", "r");
        Run.Until(() => scene.PreCalculate.GeneratedSeed);
        Assert.InRange(Rooms().Length, 13, 14);
    }

    [Fact]
    public void LengthThatIsNoNumberIsIgnored()
    {
        var scene = new TrackScene();
        scene.PreCalculate.SpawnNumSettings.text = "long";
        scene.PreCalculate.SetMaxRooms();
        Assert.Equal(20, scene.PreCalculate.MaxRooms);
    }

    [Fact]
    public void TypedSeedRebuildsTheTrackAndIsShownBack()
    {
        TrackScene scene = Run.Built();
        Run.Load(scene, "Start Straight Left Crossing Finish TD2");
        Assert.Equal("Start Straight Left Crossing Finish TD2", scene.PreCalculate.GenSeedResults.text);
        ObjectID[] rooms = Rooms();
        Assert.Equal(new[] { "Start", "Straight", "Left", "Crossing", "Finish" }, rooms.Select(r => r.GOID));
        Assert.Equal(new Vector3(-10, 0, 50), rooms[3].transform.position);
        Assert.Equal("Night", RenderSettings.skybox.name);
        Assert.True(scene.Objects["NightLight"].activeSelf);
        Assert.True(scene.Objects["Spotlight"].GetComponent<Light>().enabled);

        // A seed that ends in a piece builds that piece once
        scene.PreCalculate.textField.text = "Start Straight Left";
        scene.PreCalculate.ManualSeed();
        Run.Frames(20);
        Assert.Equal(new[] { "Start", "Straight", "Left" }, Rooms().Select(r => r.GOID));
    }

    [Fact]
    public void SeedOfOneWordChangesNothing()
    {
        TrackScene scene = Run.Built();
        Run.Frames(1);
        string shown = scene.PreCalculate.GenSeedResults.text;
        ObjectID[] rooms = Rooms();
        scene.PreCalculate.textField.text = "Straight";
        scene.PreCalculate.ManualSeed();
        Run.Frames(20);
        Assert.Equal(shown, scene.PreCalculate.GenSeedResults.text);
        Assert.Equal(rooms, Rooms());
    }

    [Fact]
    public void SeedWithRT0StopsTraffic()
    {
        TrackScene scene = Run.Built();
        Run.Load(scene, "Start Straight Straight Finish RT0 TD1");
        Assert.Equal("Start Straight Straight Finish RT0 TD1", scene.PreCalculate.GenSeedResults.text);
        Assert.All(Object.FindObjectsOfType<WayPointID>(), w => Assert.True(w.CanSpawnCar));
        Assert.All(Object.FindObjectsOfType<OncomingWPID>(), w => Assert.True(w.CanSpawnCar));
    }

    [Fact]
    public void SeedsFromTheServerLoadAndSentSeedsComeBack()
    {
        string[] seeds = Enumerable.Range(1, 10).Select(i => "Start " + string.Join(" ", Enumerable.Repeat("Straight", i)) + " Finish TD1").ToArray();
        var server = new SeedServer(seeds);
        server.Start();
        try
        {
            var scene = new TrackScene();
            Run.Until(() => scene.Client.Seedbuttons[9].text == seeds[9], network: true);
            Assert.Equal(seeds, scene.Client.Seedbuttons.Select(b => b.text));
            Assert.StartsWith("Refreshing seed list in:", scene.Client.Rtimer.text);
            Run.Until(() => scene.PreCalculate.GeneratedSeed);

            scene.Client.Button3();
            Run.Until(() => scene.PreCalculate.GeneratedSeed);
            Run.Frames(2);
            Assert.Equal(seeds[2], scene.PreCalculate.GenSeedResults.text);

            Run.Load(scene, "Start Park Drain Finish TD2");
            scene.Client.SendSeed();
            scene.Client.RefreshSeedList();
            Run.Until(() => scene.Client.Seedbuttons[0].text == "Start Park Drain Finish TD2", network: true);
            Assert.Equal(seeds.Take(9), scene.Client.Seedbuttons.Skip(1).Select(b => b.text));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void WithoutServerTheClientSaysSo()
    {
        var scene = new TrackScene();
        Run.Until(() => scene.Client.Rtimer.text == "Server is offline", network: true);
    }
}
