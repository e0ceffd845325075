using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// El motor es estado estático: las pruebas van de una en una.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Arranca el juego como el ejemplo (escenas "Menu" y "Match"), con PlayerPrefs en un fichero propio.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Console.SetOut is process-wide, so the original writer is kept to be restored in Dispose.
    /// </summary>
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter log = new StringWriter();

    protected GameTest()
    {
        Console.SetOut(log);
        // A per-process file keeps parallel test runs from sharing one prefs file.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "inazuma-tests-" + Environment.ProcessId, "prefs.json");
        // Wiping and saving before Boot means every test starts from an empty file, not a previous
        // test's settings.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        // A fixed seed makes Random-driven outcomes repeat from run to run.
        UnityEngine.Random.InitState(7);
        // Screen is static state, so a setting changed by an earlier test is put back here.
        Screen.SetResolution(1920, 1080, true);
        Boot();
    }

    public void Dispose() => Console.SetOut(console);

    // Un arranque nuevo del ejecutable: lee los PlayerPrefs del fichero y carga "Menu"
    protected static void Boot()
    {
        Scenes.Register();
        Engine.Boot();
        Engine.Frame();
    }

    protected static void Wait(float seconds) => Engine.Run(seconds);

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    protected static void Click(string name)
    {
        // First throws when no button has this name; the frame after the click lets its effects
        // apply.
        UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == name).onClick.Invoke();
        Engine.Frame();
    }

    protected static void Press(KeyCode key)
    {
        Input.Press(key);
        Engine.Frame();
    }

    // El partido; con rivalsAway los rivales no se mueven y están fuera del campo
    protected static void StartMatch(bool rivalsAway = true)
    {
        Click("Play");
        // Speed is zeroed on the rivals' PlayerData before the next frame, and only after that
        // frame are they shifted 100 units along x.
        if (rivalsAway)
            foreach (PlayerData rival in UnityEngine.Object.FindObjectOfType<RivalMatchManager>().rivalTeam.players)
                rival.speed = 0f;
        Engine.Frame();
        if (rivalsAway)
            foreach (OpponentAI ai in OpponentAI.allOpponents)
                ai.transform.position += new Vector3(100f, 0f, 0f);
    }

    protected static PlayerController Player(string name) => Find<PlayerController>(name);

    protected static OpponentAI Rival(string name) => Find<OpponentAI>(name);

    // El jugador pasa a ser el controlado y con el balón en sus pies, como tras tocarlo
    protected static PlayerController GiveBall(string name, float x, float y)
    {
        PlayerController pc = Player(name);
        pc.transform.position = new Vector3(x, y, 0f);
        // Both sides of possession are set: the player's control flag, then the ball's carrier.
        GameManager.Instance.EnableControl(pc.gameObject);
        pc.ControlBall(true);
        Ball.Instance.ControlBall(pc.transform);
        return pc;
    }

    protected static string Text(string name) => Find<TMPro.TextMeshProUGUI>(name).text;
}
