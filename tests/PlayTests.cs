using System.Linq;
using UnityEngine;
using Xunit;

// The track editor, the time trial, the pause map and the intro fly-over.
public class PlayTests
{
    static TrackScene Editing()
    {
        TrackScene scene = Run.Built();
        Run.Press("m");
        scene.Enabler.CreationSwitch();
        Run.Frames(3);
        return scene;
    }

    [Fact]
    public void EditorBuildsASeedBlockByBlock()
    {
        TrackScene scene = Editing();
        Assert.True(scene.Creation.gameObject.activeSelf);
        Assert.True(scene.Objects["EditorMenu"].activeSelf);
        Assert.False(scene.WayPoints.CanSpawnCar);
        Run.Click(2);
        Run.Scroll(1);
        Run.Click(2);
        Run.Frames(2);
        Assert.Equal("Start Straight Left RT0 TD1", scene.Creation.SeedOutput.text);
        Assert.Equal("Start Straight Left RT0 TD1", scene.PreCalculate.Seed);
        Run.Click(1);
        scene.Creation.TimeChange();
        Run.Frames(2);
        Assert.Equal("Start Straight RT0 TD2", scene.Creation.SeedOutput.text);
        Assert.Equal("Time: Night", scene.Creation.TimeButton.text);

        Input.heldButtons.Add(0);
        Input.axes["Mouse Y"] = 2;
        Run.Frames(2);
        Assert.Equal(10, scene.Creation.EditorCamera.eulerAngles.x, 2);

        Run.Press("left shift", "r");
        Run.Frames(1);
        Assert.False(scene.Creation.gameObject.activeSelf);
    }

    [Fact]
    public void EditorKeepsTheStartBlockAndPlacesNothingAfterAFinish()
    {
        TrackScene scene = Editing();
        Run.Click(1);
        scene.Creation.BlockTypeSelect.value = 7;
        scene.Creation.ChangeOnButton();
        Run.Scroll(1);
        Run.Scroll(1);
        Run.Click(2);
        Run.Click(2);
        Run.Scroll(-1);
        Run.Click(2);
        Run.Frames(2);
        Assert.Equal("Start Finish RT0 TD1", scene.Creation.SeedOutput.text);
    }

    [Fact]
    public void MenuStaysHiddenWhileEditing()
    {
        TrackScene scene = Editing();
        Run.Press("m");
        Run.Press("m");
        Run.Frames(1);
        Assert.True(scene.Pause.MenuActive);
        Assert.False(scene.Objects["PauseMenu"].activeSelf);
    }

    [Fact]
    public void StartAndFinishTriggersRunTheClock()
    {
        TrackScene scene = Run.Built(traffic: false);
        Run.Load(scene, "Start Straight Finish TD1");
        scene.Timer.Countdown = false;
        scene.Player.transform.position = new Vector3(0, 1, 18);
        Run.Frames(1);
        scene.Player.transform.position = new Vector3(0, 1, 30);
        Run.Frames(50);
        Assert.Equal(1.02f, scene.Timer.TimerTime, 3);
        scene.Player.transform.position = new Vector3(0, 1, 50);
        Run.Frames(1);
        Run.Frames(20);
        Assert.Equal(1.02f, scene.Timer.TimerTime, 3);
        Assert.StartsWith("Time:00:01.", scene.Timer.TimerString.text);
    }

    [Fact]
    public void OnlyThePlayerStartsTheClock()
    {
        TrackScene scene = Run.Built(traffic: false);
        scene.Timer.Countdown = false;
        var other = new GameObject("Car1");
        other.AddComponent<BoxCollider>();
        other.transform.position = new Vector3(0, 1, 18);
        Run.Frames(50);
        Assert.Equal(1f, scene.Timer.TimerTime, 3);
    }

    [Fact]
    public void CountdownEndsWithGo()
    {
        var scene = new TrackScene();
        Run.Frames(60);
        Assert.Equal("3", scene.Timer.TimerString.text);
        Run.Until(() => scene.Timer.TimerString.text == "GO!");
        Assert.Equal(4f, Time.time, 1);
    }

    [Fact]
    public void PauseMapShowsTheWholeTrackThenTheMinimap()
    {
        TrackScene scene = Run.Built(traffic: false);
        Run.Load(scene, "Start Straight Straight Straight Straight Straight Straight Finish TD1");
        Camera map = scene.Pause.SpawnerCamera.GetComponent<Camera>();
        Run.Press("m");
        Run.Frames(100);
        Assert.True(scene.Objects["PauseMenu"].activeSelf);
        Assert.True(Cursor.visible);
        Assert.Equal(140, map.orthographicSize, 1);
        Assert.Equal(1, map.rect.width, 2);
        Assert.Equal(70, map.transform.position.z, 1);

        scene.Pause.HideMenu();
        Run.Frames(100);
        Assert.False(scene.Objects["PauseMenu"].activeSelf);
        Assert.False(Cursor.visible);
        Assert.Equal(100, map.orthographicSize, 1);
        Assert.Equal(0.25f, map.rect.width, 2);
        Assert.Equal(scene.MainCamera.transform.position.z, map.transform.position.z, 1);

        // With no rooms in the scene the minimap still follows
        foreach (ObjectID room in Object.FindObjectsOfType<ObjectID>())
        {
            Object.Destroy(room.gameObject);
        }
        scene.MainCamera.transform.position = new Vector3(0, 40, 300);
        Run.Frames(100);
        Assert.Equal(300, map.transform.position.z, 1);
    }

    [Fact]
    public void IntroFliesOverTheRoomsUntilAKeyIsPressed()
    {
        TrackScene scene = Run.Built(8);
        Transform camera = scene.MainCamera.transform;
        Vector3 start = camera.position;
        Run.Frames(200);
        Assert.True(Vector3.Distance(start, camera.position) > 50);
        Assert.Contains(Object.FindObjectsOfType<ObjectID>(), r => Vector3.Distance(r.transform.position + Vector3.up * 42, camera.position) < 40);

        Run.Press("w");
        Vector3 stopped = camera.position;
        Run.Frames(10);
        Assert.False(scene.Intro.enabled);
        Assert.Equal(stopped, camera.position);
    }
}
