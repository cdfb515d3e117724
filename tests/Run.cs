using System;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the engine's frames over the example's scene, as the example does.
static class Run
{
    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            SceneManager.RunFrame();
        }
    }

    // Frames until done; with network, at a pace that lets the sockets answer.
    public static void Until(Func<bool> done, bool network = false)
    {
        for (int i = 0; i < 3000 && !done(); i++)
        {
            SceneManager.RunFrame();
            Thread.Sleep(network ? 2 : 0);
        }
        Assert.True(done());
    }

    // The example's scene once its first random track is done; without traffic on it if asked.
    public static TrackScene Built(int maxRooms = 5, bool traffic = true)
    {
        var scene = new TrackScene();
        scene.PreCalculate.MaxRooms = maxRooms;
        scene.WayPoints.CanSpawnCar = traffic;
        Until(() => scene.PreCalculate.GeneratedSeed);
        return scene;
    }

    // Types a seed and loads it, as the seed menu does.
    public static void Load(TrackScene scene, string seed)
    {
        scene.PreCalculate.textField.text = seed;
        scene.PreCalculate.ManualSeed();
        Until(() => scene.PreCalculate.GeneratedSeed);
        Frames(2);
    }

    public static void Press(params string[] keys)
    {
        Input.heldKeys.UnionWith(keys);
        Input.pressedKeys.UnionWith(keys);
        SceneManager.RunFrame();
    }

    public static void Click(int button)
    {
        Input.heldButtons.Add(button);
        Input.pressedButtons.Add(button);
        SceneManager.RunFrame();
    }

    public static void Scroll(float delta)
    {
        Input.axes["Mouse ScrollWheel"] = delta;
        SceneManager.RunFrame();
    }
}
