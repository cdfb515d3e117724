// The start: does the game's part. Builds the placeholder scene, then reads commands from standard input,
// one a line, runs the engine's frames at real-time pace and prints each HUD text that a command changed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Built once in Main before any command is read; every command and every HUD snapshot reaches
    /// objects through it.
    /// </summary>
    static TrackScene scene;

    public static void Main()
    {
        scene = new TrackScene();
        // Taken before the first command, so the first command prints only the texts it changed,
        // not the whole starting HUD.
        Dictionary<string, string> shown = HudTexts();
        // Reads until end of input, where ReadLine gives null.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // RemoveEmptyEntries drops the gaps left by repeated spaces; a blank or all-space line
            // gives no words and is skipped.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            try
            {
                Execute(words);
            }
            catch (Exception e)
            {
                // A method called by reflection in click has its exception wrapped in a
                // TargetInvocationException, so the inner message is shown. Other failures, such
                // as a missing word or an unparsable number, show their own message, and the loop
                // goes on with the next line.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            Dictionary<string, string> now = HudTexts();
            // Each text whose value differs from the one in the previous snapshot is printed as
            // name: text; unchanged texts print nothing.
            foreach (KeyValuePair<string, string> text in now.Where(t => shown[t.Key] != t.Value))
            {
                Console.WriteLine(text.Key + ": " + text.Value);
            }
            shown = now;
        }
    }

    static void Execute(string[] words)
    {
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "run":
                Run(int.Parse(words[1]));
                break;
            case "press":
                // 'press Shift+R' splits into Shift and R, and both go into the held and the
                // pressed sets before the single frame runs.
                Input.heldKeys.UnionWith(rest.Split('+'));
                Input.pressedKeys.UnionWith(rest.Split('+'));
                Run(1);
                break;
            case "mouse":
                Input.heldButtons.Add(int.Parse(words[1]));
                Input.pressedButtons.Add(int.Parse(words[1]));
                Run(1);
                break;
            case "scroll":
                Input.axes["Mouse ScrollWheel"] = Number(words[1]);
                Run(1);
                break;
            case "drag":
                Input.heldButtons.Add(0);
                Input.axes["Mouse X"] = Number(words[1]);
                Input.axes["Mouse Y"] = Number(words[2]);
                // The fourth word is optional; without it the scroll axis is set to 0 for this
                // frame instead of keeping an earlier scroll.
                Input.axes["Mouse ScrollWheel"] = words.Length > 3 ? Number(words[3]) : 0;
                Run(1);
                break;
            case "type":
                // Words from the third on are joined back with single spaces, so the typed text
                // may hold spaces.
                Type(words[1], string.Join(" ", words.Skip(2)));
                break;
            case "click":
                string[] call = words[1].Split('.');
                // Takes the first component, over all named objects, whose type name is the part
                // before the dot; First throws if there is none. GetMethod finds only a public
                // method, and it is called with no arguments.
                Component target = scene.Objects.Values.SelectMany(g => g.GetComponents<Component>()).First(c => c.GetType().Name == call[0]);
                target.GetType().GetMethod(call[1]).Invoke(target, null);
                break;
            case "move":
                Find(words[1]).transform.position = new Vector3(Number(words[2]), Number(words[3]), Number(words[4]));
                break;
            case "show":
                if (words.Length > 1)
                {
                    Show(Find(rest));
                }
                else
                {
                    ShowWorld();
                }
                break;
            default:
                Console.WriteLine("commands: run N, press KEY[+KEY], mouse N, scroll D, drag DX DY, type NAME TEXT, click Type.Method, move NAME X Y Z, show [NAME]");
                break;
        }
    }

    static float Number(string word)
    {
        // Invariant culture, so '0.5' parses the same whatever the machine's locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    // Frames at 50 a second, as the game runs them.
    static void Run(int frames)
    {
        var clock = Stopwatch.StartNew();
        for (int i = 1; i <= frames; i++)
        {
            SceneManager.RunFrame();
            // Milliseconds by which the run is ahead of real time after frame i. With a deltaTime
            // of 0.02, after frame 3 the target is 60 ms; if 45 ms have passed it sleeps 15. When
            // frames run slow, ahead is 0 or less and no sleep happens, so the loop catches up
            // without waiting.
            int ahead = (int)(i * Time.deltaTime * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0)
            {
                Thread.Sleep(ahead);
            }
        }
    }

    static GameObject Find(string name)
    {
        // The live object found by name comes first; the scene's dictionary, holding the first
        // object made with that name, is the fallback.
        return GameObject.Find(name) ?? scene.Objects[name];
    }

    static void Type(string name, string text)
    {
        // The field is chosen by its first matching component: a Dropdown takes the text as an
        // option index, while an InputField, or else a Text, takes it as it is.
        GameObject field = scene.Objects[name];
        if (field.GetComponent<Dropdown>() != null)
        {
            field.GetComponent<Dropdown>().value = int.Parse(text);
        }
        else if (field.GetComponent<InputField>() != null)
        {
            field.GetComponent<InputField>().text = text;
        }
        else
        {
            field.GetComponent<Text>().text = text;
        }
    }

    static Dictionary<string, string> HudTexts()
    {
        var texts = new Dictionary<string, string>();
        foreach (KeyValuePair<string, GameObject> named in scene.Objects)
        {
            // A Text wins over an InputField on the same object; objects with neither are left
            // out, so they never show in the printed changes.
            string text = named.Value.GetComponent<Text>()?.text ?? named.Value.GetComponent<InputField>()?.text;
            if (text != null)
            {
                texts[named.Key] = text;
            }
        }
        return texts;
    }

    static void Show(GameObject shown)
    {
        // Children are listed by name and world position, one level deep only.
        Console.WriteLine(shown.name + " active=" + shown.activeInHierarchy + " position=" + shown.transform.position + " rotation=" + shown.transform.eulerAngles
            + " children=" + string.Join(" ", shown.transform.Cast<Transform>().Select(c => c.name + c.position)));
        foreach (Component component in shown.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            // Only public instance fields are listed, through reflection; properties don't appear.
            IEnumerable<string> fields = component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
                .Select(f => f.Name + "=" + Format(f.GetValue(component)));
            // A disabled Behaviour is marked; other components have no enabled flag and get no
            // mark.
            string enabled = component is Behaviour behaviour ? (behaviour.enabled ? "" : " (disabled)") : "";
            Console.WriteLine("  " + component.GetType().Name + enabled + ": " + string.Join(", ", fields));
        }
    }

    static string Format(object value)
    {
        if (value is Texture texture)
        {
            // A texture prints as its size and its count of non-black pixels, e.g. 32x32 (0 lit)
            // for an all-black one.
            return texture.width + "x" + texture.height + " (" + Lit(texture) + " lit)";
        }
        if (value is UnityEngine.Object o)
        {
            return o == null ? "null" : o.name;
        }
        // A string is an IEnumerable of chars, so it is excluded here and printed whole; arrays
        // and lists print their items, each formatted by this method.
        if (value is IEnumerable items && !(value is string))
        {
            return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
        }
        return value?.ToString() ?? "null";
    }

    static int Lit(Texture texture)
    {
        int lit = 0;
        for (int y = 0; y < texture.height; y++)
        {
            for (int x = 0; x < texture.width; x++)
            {
                // Counts each pixel whose grayscale is above 0.
                lit += texture.GetPixel(x, y).grayscale > 0 ? 1 : 0;
            }
        }
        return lit;
    }

    // Sky, lights, water, terrain, screen and the rooms in track order.
    static void ShowWorld()
    {
        Console.WriteLine("sky: " + Format(RenderSettings.skybox) + ", ambient " + RenderSettings.ambientSkyColor + " " + RenderSettings.ambientEquatorColor + " " + RenderSettings.ambientGroundColor);
        Console.WriteLine("lights: dusk " + scene.Objects["DuskLight"].activeSelf + ", night " + scene.Objects["NightLight"].activeSelf + ", bike light " + scene.Objects["Spotlight"].GetComponent<Light>().enabled);
        Console.WriteLine("water: y " + scene.Objects["Water"].transform.position.y + ", fog " + scene.PreCalculate.WaterMaterial.GetColor("_WaterFogColor"));
        // Reads the 33 x 33 heightmap from its corner; its highest value is the terrain's peak.
        float[,] heights = scene.Morphing.LevelTerrain.terrainData.GetHeights(0, 0, 33, 33);
        Console.WriteLine("terrain: highest " + heights.Cast<float>().Max() + ", size " + scene.Morphing.LevelTerrain.terrainData.size);
        Console.WriteLine("screen: " + Format(Graphics.screen));
        // Reversed, as AllWayPoints does with its lanes, to list the rooms in track order.
        ObjectID[] rooms = UnityEngine.Object.FindObjectsOfType<ObjectID>().Reverse().ToArray();
        Console.WriteLine("rooms (" + rooms.Length + "): " + string.Join(" ", rooms.Select(r => r.GOID + r.transform.position)));
    }
}
