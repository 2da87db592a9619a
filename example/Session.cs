/*
 * Drives the game from text. Start fixes the culture, resets Engine, points its output here,
 * registers the scenes and loads scene 0. Run echoes each line, parses it and dispatches to one
 * handler per command. Of these, only wait and draw advance the game, through Engine.Frame in 1/60
 * s steps. Click invokes a listener at once, ad primes the next rewarded-video result, and screen
 * only reads state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part for a player: loads the scenes, runs frames of 1/60 s and turns the
/// commands wait, click, draw, ad and screen into input and into what the player would see.
/// </summary>
public class Session
{
    /// <summary>
    /// Equals one sixtieth of a second, about 0.0167 s. Wait converts seconds into this many steps,
    /// and each Draw stage takes one.
    /// </summary>
    public const float FrameSeconds = 1f / 60f;

    readonly TextWriter output;

    public Session(TextWriter output)
    {
        this.output = output;
    }

    public void Start()
    {
        // Screen formats numbers with ToString and no provider, so this keeps its decimal
        // separator a dot on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        Engine.Out = output;
        Scenes.Register();
        Engine.LoadScene(0);
    }

    /// <summary>Echoes one command line, then runs it.</summary>
    public void Run(string line)
    {
        // The echo comes before the blank check, so an empty line still prints "> ".
        output.WriteLine("> " + line);
        // A null separator splits on whitespace, and RemoveEmptyEntries merges runs of spaces.
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        float[] numbers = new float[words.Length - 1];
        // Checks every argument after the command. With no arguments the result is true, and All
        // stops at the first word that fails to parse.
        bool numeric = words.Skip(1).Select((w, i) => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i])).All(ok => ok);
        switch (words[0])
        {
            case "wait" when words.Length == 2 && numeric:
                Wait(numbers[0]);
                break;
            case "click" when words.Length == 2:
                output.WriteLine(Click(words[1]));
                break;
            case "draw" when (words.Length == 5 || words.Length == 6) && numeric:
                // The optional fifth number sets the move frames and is truncated, so 2.7 gives 2.
                // Without it, Draw uses 4.
                Draw(numbers[0], numbers[1], numbers[2], numbers[3], words.Length == 6 ? (int)numbers[4] : 4);
                break;
            // Ad runs only when the length check passes, and it sets the result as it succeeds. An
            // unknown word makes it return false and falls through to the usage line.
            case "ad" when words.Length == 2 && Ad(words[1]):
                break;
            case "screen" when words.Length == 1:
                output.Write(Screen());
                break;
            default:
                output.WriteLine("not a command; try: wait S | click NAME | draw X1 Y1 X2 Y2 [FRAMES] | ad finished|skipped|failed|none | screen");
                break;
        }
    }

    public void Wait(float seconds)
    {
        // 0.5 s is 30 frames. 0.005 s gives 0.3, which rounds to 0 frames. A negative time runs no
        // frames.
        for (int i = (int)Math.Round(seconds / FrameSeconds); i > 0; i--)
        {
            Engine.Frame(FrameSeconds);
        }
    }

    /// <summary>Invokes the onClick of the active, enabled button of that name, or says why not.</summary>
    public string Click(string name)
    {
        List<Button> buttons = Engine.Objects.Where(o => o.name == name).Select(o => o.GetComponent<Button>()).Where(b => b != null).ToList();
        // Names can repeat, so the first matching button that is active in the hierarchy and
        // enabled wins. Its listeners run at once, with no frame.
        Button button = buttons.FirstOrDefault(b => b.gameObject.activeInHierarchy && b.enabled);
        if (button != null)
        {
            button.onClick.Invoke();
            return "clicked " + name;
        }
        if (buttons.Count == 0)
        {
            return "no button named " + name;
        }
        // When no button can be clicked, "disabled" is reported if any match is active, otherwise
        // "not active".
        return buttons.Any(b => b.gameObject.activeInHierarchy) ? "button " + name + " is disabled" : "button " + name + " is not active";
    }

    /// <summary>Presses at point 1, moves to point 2 over the frames, releases; screen pixels.</summary>
    public void Draw(float x1, float y1, float x2, float y2, int frames = 4)
    {
        Vector3 from = new Vector3(x1, y1, 0), to = new Vector3(x2, y2, 0);
        // Uses frames + 2 frames in total: a press, the moves, and a release. From (0, 0) to (100,
        // 40) with 4 frames, the moves land on (25, 10), (50, 20), (75, 30) and (100, 40). With
        // frames 0 or less, it goes straight from press to release.
        Engine.SetMouse(from, true);
        Engine.Frame(FrameSeconds);
        for (int i = 1; i <= frames; i++)
        {
            Engine.SetMouse(Vector3.Lerp(from, to, i / (float)frames), true);
            Engine.Frame(FrameSeconds);
        }
        Engine.SetMouse(to, false);
        Engine.Frame(FrameSeconds);
    }

    /// <summary>What the next rewarded video does.</summary>
    public bool Ad(string result)
    {
        // Sets Advertisement.nextResult, which Show uses once and then clears. "none" makes
        // IsReady false.
        switch (result)
        {
            case "finished": Advertisement.nextResult = ShowResult.Finished; return true;
            case "skipped": Advertisement.nextResult = ShowResult.Skipped; return true;
            case "failed": Advertisement.nextResult = ShowResult.Failed; return true;
            case "none": Advertisement.nextResult = null; return true;
            default: return false;
        }
    }

    /// <summary>What a player would see and hear.</summary>
    public string Screen()
    {
        StringBuilder s = new StringBuilder();
        s.AppendLine("scene " + Engine.SceneName + ", time scale " + Time.timeScale.ToString("0.00"));
        // Only objects active in the hierarchy are listed, so hidden dialogs and templates under
        // the inactive holder are left out.
        List<GameObject> active = Engine.Objects.Where(o => o.activeInHierarchy).ToList();
        foreach (GameObject o in active)
        {
            Text text = o.GetComponent<Text>();
            if (text != null && text.enabled)
            {
                s.AppendLine("text " + o.name + ": \"" + text.text.Replace("\n", "\\n") + "\"");
            }
            Button button = o.GetComponent<Button>();
            if (button != null)
            {
                s.AppendLine("button " + o.name + (button.enabled ? "" : " (disabled)"));
            }
            Image image = o.GetComponent<Image>();
            // Objects with a button are skipped here, since MakeButton gives every button an
            // Image.
            if (image != null && image.enabled && button == null)
            {
                s.AppendLine("image " + o.name + ": fill " + image.fillAmount.ToString("0.00") + ", alpha " + image.color.a.ToString("0.00"));
            }
        }
        Camera camera = Camera.main;
        if (camera != null)
        {
            s.AppendLine("camera at " + camera.transform.position + ", field of view " + camera.fieldOfView.ToString("0.0"));
            foreach (GameObject o in active)
            {
                Animation animation = o.GetComponent<Animation>();
                // UI objects are skipped, and so are objects with no animation, 2D collider or
                // sprite.
                if (o.transform is RectTransform || (animation == null && o.GetComponent<Collider2D>() == null && o.GetComponent<SpriteRenderer>() == null))
                {
                    continue;
                }
                Vector3 p = camera.WorldToScreenPoint(o.transform.position);
                // A z of 0 or less means the point is behind the camera. Points outside the screen
                // rectangle are skipped too.
                if (p.z <= 0 || p.x < 0 || p.x > UnityEngine.Screen.width || p.y < 0 || p.y > UnityEngine.Screen.height)
                {
                    continue;
                }
                // Reports the first clip that IsPlaying, or "nothing".
                string playing = animation == null ? "" : ", playing " + (animation.Cast<AnimationState>().Select(a => a.name).FirstOrDefault(animation.IsPlaying) ?? "nothing");
                s.AppendLine(o.name + " at " + o.transform.position + ", screen (" + p.x.ToString("0") + ", " + p.y.ToString("0") + ")" + playing);
            }
        }
        foreach (GameObject o in active)
        {
            // Lists only sources that are playing and have a clip.
            foreach (AudioSource source in o.GetComponents<AudioSource>().Where(a => a.isPlaying && a.clip != null))
            {
                s.AppendLine("audio " + o.name + ": " + source.clip.name + ", volume " + source.volume.ToString("0.00"));
            }
        }
        return s.ToString();
    }
}
