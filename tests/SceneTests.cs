/*
 * Tests scripts in a scene built by hand, plus one run of the text-command program through the
 * real menu into the match. Helpers load an empty scene, place characters on the x axis and read
 * the current animator state. Each test then adds objects, sets input, advances frames and checks
 * positions, animation states and draw order.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Los scripts que las escenas del ejemplo no usan, en una escena vacía de pocos objetos.
public class SceneTests : GameTest
{
    /// <summary>
    /// The scene is registered with no contents. One frame is run because scene loading finishes on
    /// the next frame, and objects created before that would belong to the old scene.
    /// </summary>
    static void EmptyScene()
    {
        Engine.AddScene("Prueba", () => { });
        SceneManager.LoadScene("Prueba");
        Engine.Frame();
    }

    /// <summary>
    /// Characters sit on the x axis, so their distances are plain differences of x.
    /// </summary>
    static PlayerCharacter Character(float x)
    {
        var go = new GameObject("Personaje " + x);
        go.transform.position = new Vector3(x, 0f, 0f);
        return go.AddComponent<PlayerCharacter>();
    }

    /// <summary>
    /// Checks the state playing on animator layer 0.
    /// </summary>
    static bool Playing(Animator animator, string state) => animator.GetCurrentAnimatorStateInfo(0).IsName(state);

    [Fact]
    public void TheProgramRunsTypedCommandsFromTheMenuIntoTheMatch()
    {
        // One command per line: click a button, set a slider, wait seconds, then print the scene.
        Program.Run(new StringReader("click Settings\nslide Volume 0.4\nclick Back\nclick Play\nwait 1\nshow\n"));
        Assert.Contains("== Match", log.ToString());
        Assert.Contains("Gouenji (-5.00, -7.00) [controlado]", log.ToString());
        Assert.Contains("\"Volume\":\"f:0.4\"", File.ReadAllText(PlayerPrefs.path));
    }

    [Fact]
    public void TabGivesControlToTheNearestCharacterWithTheCameraOnIt()
    {
        EmptyScene();
        var camera = new GameObject("Camara").AddComponent<Camera>();
        camera.transform.position = new Vector3(0f, 0f, -10f);
        var controller = new GameObject("GameController").AddComponent<GameController>();
        controller.gameCamera = camera;
        // From the character at 0, Tab must pick the one at 2 (distance 2) over the one at 5
        // (distance 5).
        PlayerCharacter first = Character(0f), nearest = Character(2f);
        Character(5f);
        controller.SwitchControlTo(first);

        Press(KeyCode.Tab);
        Assert.Same(nearest, controller.currentControlledPlayer);
        // The camera takes the character's x and y but keeps its own z of -10.
        Assert.Equal(new Vector3(2f, 0f, -10f), camera.transform.position);
        Input.SetAxis("Horizontal", 1f);
        Wait(1f);
        // One second of full input moves the character from 2 to about 7, that is, about 5 units
        // per second. The range allows for frame timing.
        Assert.InRange(nearest.transform.position.x, 6.8f, 7.2f);
        Assert.Equal(0f, first.transform.position.x);
    }

    [Fact]
    public void PlayerMovementAnimatesFlipsAndKeepsThePlayerOnTheField()
    {
        EmptyScene();
        var player = new GameObject("Jugador");
        SpriteRenderer sprite = player.AddComponent<SpriteRenderer>();
        Animator animator = player.AddComponent<Animator>();
        player.AddComponent<PlayerMovement>();
        player.transform.position = new Vector3(20f, -9f, 0f);

        Engine.Frame();
        // A start at (20, -9) is clamped to (10, -5) in one frame, which shows the field limits on
        // those sides.
        Assert.Equal(new Vector3(10f, -5f, 0f), player.transform.position);
        Assert.True(Playing(animator, "playeridle"));
        Input.SetAxis("Horizontal", -1f);
        Engine.Frame();
        // Moving left mirrors the sprite and plays the side walk.
        Assert.True(sprite.flipX && Playing(animator, "walkside"));
        Input.SetAxis("Horizontal", 0f);
        Input.SetAxis("Vertical", 1f);
        Engine.Frame();
        Assert.True(Playing(animator, "walkup"));
        Input.SetAxis("Vertical", -1f);
        Engine.Frame();
        Assert.True(Playing(animator, "walkdown"));
    }

    [Fact]
    public void ThePlayerGoingUpIsDrawnInFrontOfTheBall()
    {
        EmptyScene();
        var player = new GameObject("Jugador");
        Rigidbody2D body = player.AddComponent<Rigidbody2D>();
        var sorting = player.AddComponent<BallSortingController>();
        sorting.playerRenderer = player.AddComponent<SpriteRenderer>();
        sorting.ballRenderer = new GameObject("Balón").AddComponent<SpriteRenderer>();

        body.velocity = new Vector2(0f, 1f);
        Engine.Frame();
        // Moving up puts the player's order above the ball's; moving down swaps the two orders.
        Assert.Equal((2, 1), (sorting.playerRenderer.sortingOrder, sorting.ballRenderer.sortingOrder));
        body.velocity = new Vector2(0f, -1f);
        Engine.Frame();
        Assert.Equal((1, 2), (sorting.playerRenderer.sortingOrder, sorting.ballRenderer.sortingOrder));
    }
}
