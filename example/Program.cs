// The host: runs the player loop at 30 frames a second of game time and takes typed commands, one a
// line, in place of the screen and the input devices.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>
    /// Fixed game time per frame, 1/30 s, about 0.0333; Wait and every acting command advance the
    /// game only in steps of this size.
    /// </summary>
    public const float FrameTime = 1f / 30;
    /// <summary>
    /// Set from the application's quitting event; Main stops reading commands once it is true.
    /// </summary>
    public static bool Quit;
    /// <summary>
    /// Set by the sceneLoaded event and cleared by Do before each command, so Do can tell whether
    /// that command's frame loaded a scene.
    /// </summary>
    static bool loaded;

    /// <summary>
    /// Reads commands until Quit or end of input and writes each reply with no added newline, since
    /// Do ends every non-empty reply with one.
    /// </summary>
    public static void Main()
    {
        Start();
        string line;
        while (!Quit && (line = Console.ReadLine()) != null)
        {
            Console.Write(Do(line));
        }
    }

    public static void Start()
    {
        // The scene builders must be registered before LoadScene(0) can build the title scene.
        Scenes.Register();
        Application.quitting += () => Quit = true;
        SceneManager.sceneLoaded += scene => loaded = true;
        SceneManager.LoadScene(0);
        // One frame loads the title scene, the next starts it.
        Wait(2 * FrameTime);
    }

    public static void Wait(float seconds)
    {
        // Frames are whole: the seconds are rounded to a frame count, so wait 1 runs 30 frames and
        // wait 0.01 runs none, as 0.3 rounds to 0.
        for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
        {
            PlayerLoop.Frame(FrameTime);
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever the machine's locale.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// n counts from 1 among active components of type T whose object has exactly that name, in
    /// FindObjectsOfType order; the result is null when fewer than n match.
    /// </summary>
    static T Find<T>(string name, int n = 1) where T : Component =>
        Object.FindObjectsOfType<T>().Where(c => c.name == name).Skip(n - 1).FirstOrDefault();

    // Runs one command and returns what it prints.
    public static string Do(string line)
    {
        // Empty words are dropped, so repeated spaces don't shift the arguments and a blank line
        // yields no words at all.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        loaded = false;
        try
        {
            switch (w.FirstOrDefault())
            {
                case null:
                    return "";
                // wait, axis and button return without the extra frame below: wait runs its own
                // frames, and axis and button only set state that later frames read.
                case "wait":
                    Wait(Number(w[1]));
                    return "";
                case "axis":
                    Input.SetAxis(w[1], Number(w[2]));
                    return "";
                case "button":
                    Input.SetButton(w[1], w[2] == "1");
                    return "";
                case "key":
                    // KeyCode names match case-sensitively here, so "Space" is accepted while
                    // "space" gets the unknown-key reply.
                    if (!Enum.TryParse(w[1], out KeyCode key))
                    {
                        return $"unknown key: {w[1]}\n";
                    }
                    Input.PressKey(key);
                    break;
                case "click":
                    // An optional third word picks the nth button of that name, matching the
                    // numbers Show prints.
                    var button = Find<Button>(w[1], w.Length > 2 ? int.Parse(w[2]) : 1);
                    if (button == null)
                    {
                        return $"no active button named {w[1]}\n";
                    }
                    // A button that is not interactable is still found; its click is ignored but a
                    // frame still runs.
                    if (button.interactable)
                    {
                        button.onClick.Invoke();
                    }
                    break;
                case "set":
                    // The value is every word after the name, rejoined with single spaces, so an
                    // input field can be given text with spaces.
                    var value = string.Join(" ", w.Skip(2));
                    // The types are tried in this order, so a slider wins over a toggle or input
                    // field of the same name.
                    if (Find<Slider>(w[1]) is Slider slider)
                    {
                        slider.value = Number(value);
                    }
                    else if (Find<Toggle>(w[1]) is Toggle toggle)
                    {
                        // Any other value, such as "0" or "off", turns the toggle off.
                        toggle.isOn = value is "1" or "on" or "true";
                    }
                    else if (Find<InputField>(w[1]) is InputField field)
                    {
                        field.text = value;
                        // Setting text does not raise onEndEdit, so it is invoked directly, as
                        // when a user finishes typing.
                        field.onEndEdit.Invoke(value);
                    }
                    else
                    {
                        return $"no active slider, toggle or input field named {w[1]}\n";
                    }
                    break;
                case "show":
                    return Show();
                default:
                    return $"unknown command: {w[0]}\n";
            }
            // Only key, click and set reach this point; one frame lets the game react to the
            // input.
            PlayerLoop.Frame(FrameTime);
            if (loaded)
            {
                // A scene was loaded at the end of that frame: one more starts it, as a user can't act sooner.
                PlayerLoop.Frame(FrameTime);
            }
            return "";
        }
        catch (Exception e)
        {
            // Any exception, such as the IndexOutOfRangeException from a bare "wait", becomes a
            // one-line reply instead of ending the loop.
            return $"error: {e.GetType().Name}: {e.Message}\n";
        }
    }

    public static string Show()
    {
        var o = new StringWriter();
        o.WriteLine($"scene {SceneManager.GetActiveScene().buildIndex}");
        var seen = new Dictionary<string, int>();
        foreach (var c in Object.FindObjectsOfType<Behaviour>())
        {
            // Only UI text and controls produce a line; other behaviours map to null and are
            // skipped, and newlines in a Text become " | " so each element stays on one line.
            var v = c switch
            {
                Text t => t.text.Replace("\n", " | "),
                Button b => b.interactable ? "[button]" : "[button, not interactable]",
                Slider s => $"[slider {s.value}]",
                Toggle t => t.isOn ? "[toggle on]" : "[toggle off]",
                InputField f => $"[input \"{f.text}\"]",
                _ => null
            };
            if (v != null)
            {
                // The second and later objects of one name carry their number, as click takes it.
                var n = seen[c.name + c.GetType()] = seen.GetValueOrDefault(c.name + c.GetType()) + 1;
                o.WriteLine($"  {c.name}{(n > 1 ? " " + n : "")}: {v}");
            }
        }
        foreach (var m in Object.FindObjectsOfType<BGM>())
        {
            // clip?.name prints nothing when the source has no clip.
            o.WriteLine($"Music {m.AudioSource.clip?.name} at volume {m.AudioSource.volume}");
        }
        foreach (var c in Object.FindObjectsOfType<ColorBlindManager>())
        {
            o.WriteLine($"Camera: listener volume {AudioListener.volume}, post-processing {(c.Volume.enabled ? "on" : "off")}, " +
                $"particles {(c.CameraParticles.activeSelf ? "on" : "off")}, quality level {QualitySettings.GetQualityLevel()}");
        }
        foreach (var c in Object.FindObjectsOfType<Cursor>())
        {
            o.WriteLine($"Cursor {(c.image.enabled ? "shown" : "hidden")}");
        }
        foreach (var p in Object.FindObjectsOfType<Player>())
        {
            o.WriteLine($"Player {p.CurrentName} at {p.transform.position}");
        }
        foreach (var d in Object.FindObjectsOfType<Doctor>())
        {
            o.WriteLine($"Doctor at {d.transform.position}");
        }
        foreach (var n in Object.FindObjectsOfType<NPC>())
        {
            // A model alpha of 0 is what marks the NPC as away.
            o.WriteLine($"NPC {n.name} at {n.transform.position}{(n.model.color.a == 0 ? " (away for a drink)" : "")}");
        }
        foreach (var e in Object.FindObjectsOfType<Enemy>())
        {
            o.WriteLine($"Enemy {e.name} at {e.transform.position} Hp {e.Hp:F1}{(e.isDead ? " dead" : "")}");
        }
        foreach (var l in Object.FindObjectsOfType<Loot>())
        {
            o.WriteLine($"Loot {l.name} at {l.transform.position}");
        }
        return o.ToString();
    }
}
