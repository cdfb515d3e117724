using System.Linq;
using UnityEngine;
using Xunit;

public class TrackTests
{
    [Fact]
    public void RandomTrackIsBuiltAndShownAsItsSeed()
    {
        TrackScene scene = Run.Built(8);
        Run.Frames(1);
        ObjectID[] rooms = Object.FindObjectsOfType<ObjectID>().Reverse().ToArray();
        string[] seed = scene.PreCalculate.GenSeedResults.text.Split(' ');
        Assert.Equal(rooms.Select(r => r.GOID), seed.Take(rooms.Length));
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
}
