/*
 * Drives the game from a text script. Run registers the scenes, boots the engine and steps one
 * frame, then splits each remaining line into words for Execute. Execute turns the words into
 * simulated keys, axes or UI actions and then advances one frame, while wait and show return
 * before that frame. A malformed or unknown command is caught, echoed with a usage hint, and
 * reading goes on. Show prints the active scene, time, volume and screen size, then one indented
 * line for each object that has something visible or interactive to report.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

// El arranque del juego: carga "Menu" y lee órdenes, una por línea.
//   wait S | press K | hold K | release K | axis NAME V | click NAME | slide NAME V | select NAME I | show
// Cada orden de entrada se aplica en un frame. Termina al acabar la entrada o con Application.Quit.
public static class Program
{
    public static void Main()
    {
        Run(Console.In);
    }

    public static void Run(TextReader input)
    {
        Scenes.Register();
        Engine.Boot();
        Engine.Frame();

        string line;
        // QuitRequested is tested before ReadLine, so once a command leads to Application.Quit, no
        // further line is consumed.
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            // Empty entries are dropped, so runs of spaces between words are tolerated.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with # are skipped and cost no frame.
            if (words.Length == 0 || words[0].StartsWith("#"))
                continue;
            try
            {
                Execute(words);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                // Only parse and lookup failures land here: a missing word gives
                // IndexOutOfRangeException, a bad number FormatException, an index too large for
                // int OverflowException, and an unknown key, command or control ArgumentException.
                // Any other exception leaves Run.
                Console.WriteLine("? " + line.Trim() + "  (wait S | press K | hold K | release K | axis NAME V | click NAME | slide NAME V | select NAME I | show)");
            }
        }

        // Al cerrarse la aplicación Unity guarda los PlayerPrefs
        PlayerPrefs.Save();
    }

    static void Execute(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                // wait leaves the elapsed time entirely to Engine.Run and skips the extra Frame at
                // the end of Execute.
                Engine.Run(Number(words[1]));
                return;
            case "show":
                Show();
                return;
            case "press":
                Input.Press(Key(words[1]));
                break;
            case "hold":
                Input.Hold(Key(words[1]));
                break;
            case "release":
                Input.Release(Key(words[1]));
                break;
            case "axis":
                Input.SetAxis(words[1], Number(words[2]));
                break;
            case "click":
                Find<Button>(words[1]).onClick.Invoke();
                break;
            case "slide":
                Find<Slider>(words[1]).value = Number(words[2]);
                break;
            case "select":
                Find<Dropdown>(words[1]).value = int.Parse(words[2], CultureInfo.InvariantCulture);
                break;
            default:
                // Any unknown command word ends up in Run's catch and is reported there.
                throw new ArgumentException(words[0]);
        }
        // Every command except wait and show reaches this line, so each one costs exactly one
        // frame.
        Engine.Frame();
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static KeyCode Key(string name) => Enum.Parse<KeyCode>(name, true);

    /// <summary>
    /// Names need not be unique, since the menu has several Back buttons, so the first enabled
    /// match in FindObjectsOfType order wins. No match throws an ArgumentException, which Run
    /// reports.
    /// </summary>
    static T Find<T>(string name) where T : Behaviour
        => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name && c.enabled)
           ?? throw new ArgumentException("no hay " + typeof(T).Name + " activo llamado " + name);

    // Lo que se ve en pantalla, en texto
    static void Show()
    {
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "== {0}  t={1:F1}s  timeScale={2}  volumen={3:F2}  pantalla={4}x{5}",
            SceneManager.GetActiveScene().name, Time.time, Time.timeScale, AudioListener.volume, Screen.width, Screen.height));
        // Unity's bool test on the instance treats a missing manager or ball as absent, so show
        // also works in the menu scene, which creates neither.
        GameObject controlled = GameManager.Instance ? GameManager.Instance.CurrentControlledPlayer : null;
        Transform holder = Ball.Instance ? Ball.Instance.lastPlayer : null;
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject))
        {
            string line = go.name;
            // Only objects with a sprite or a camera get a position, cast to Vector2 so z is
            // dropped.
            if (go.GetComponent<SpriteRenderer>() != null || go.GetComponent<Camera>() != null)
                line += " " + (Vector2)go.transform.position;
            if (go == controlled) line += " [controlado]";
            if (holder != null && go == holder.gameObject) line += " [balón]";
            if (go.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI text) line += ": \"" + text.text + "\"";
            if (go.GetComponent<Slider>() is Slider slider) line += string.Format(CultureInfo.InvariantCulture, " = {0:F2}", slider.value);
            // The Count check keeps an empty dropdown from indexing options[value].
            if (go.GetComponent<Dropdown>() is Dropdown dropdown && dropdown.options.Count > 0)
                line += " = " + dropdown.value + " (" + dropdown.options[dropdown.value].text + ")";
            if (go.GetComponent<Button>() != null) line += " [botón]";
            if (go.GetComponent<Image>() is Image image && image.sprite != null) line += " (" + image.sprite.name + ")";
            if (go.GetComponent<VideoPlayer>() is VideoPlayer video && video.isPlaying) line += " reproduciendo " + video.clip.name;
            // An object is printed only if some check added text, so bare containers and panels
            // stay out of the listing.
            if (line != go.name) Console.WriteLine("  " + line);
        }
    }
}
