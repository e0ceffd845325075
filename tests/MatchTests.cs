using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class MatchTests : GameTest
{
    static Rigidbody2D BallBody => Ball.Instance.GetComponent<Rigidbody2D>();

    static void Kick(float x, float y, float vx, float vy)
    {
        Ball.Instance.transform.position = new Vector3(x, y, 0f);
        BallBody.velocity = new Vector2(vx, vy);
    }

    [Fact]
    public void LineUpsSpawnBothTeamsByRoleAndHandThemToTheGameManager()
    {
        StartMatch(rivalsAway: false);

        Assert.Equal(5, GameManager.Instance.players.Length);
        Assert.Equal(5, GameManager.Instance.opponents.Length);
        Assert.All(GameManager.Instance.players, p => Assert.Equal("Player", p.tag));
        Assert.All(GameManager.Instance.opponents, o => Assert.NotNull(o.GetComponent<OpponentAI>()));
        // Spawn points by role; Gouenji's is (-5, -7), as the goal reset below shows.
        Assert.Equal(new Vector3(-10f, -26f, 0f), Player("Tobitaka").transform.position);
        Assert.Equal(new Vector3(0f, -15f, 0f), Player("Kidou").transform.position);
        Assert.Equal(new Vector3(5f, -7f, 0f), Player("Hiroto").transform.position);
        Assert.Equal(new Vector3(0f, 33f, 0f), Rival("Endou").transform.position);
        Assert.Equal(new Vector3(0f, 7f, 0f), Rival("Someoka").transform.position);
    }

    [Fact]
    public void ControlGoesToTheNearestPlayerTabCyclesAndTheArrowAndCameraFollow()
    {
        StartMatch();
        Assert.Equal("Gouenji", GameManager.Instance.CurrentControlledPlayer.name);
        Assert.True(Player("Gouenji").enabled && !Find<PlayerAI>("Gouenji").enabled);
        Assert.True(Find<PlayerAI>("Hiroto").enabled && !Player("Hiroto").enabled);

        Press(KeyCode.Tab);
        Assert.Equal("Hiroto", GameManager.Instance.CurrentControlledPlayer.name);
        Press(KeyCode.Tab);
        Assert.Equal("Gouenji", GameManager.Instance.CurrentControlledPlayer.name);

        Kick(1f, 2f, 0f, 0f);
        Player("Gouenji").transform.position = new Vector3(2f, 1f, 0f);
        Wait(1f);
        // The camera follows the ball at (1, 2), not the player, and keeps z at -10.
        Assert.True(Vector3.Distance(new Vector3(1f, 2f, -10f), Camera.main.transform.position) < 0.01f);
        // The arrow sits 50 screen units above the controlled player.
        Vector3 expected = Camera.main.WorldToScreenPoint(new Vector3(2f, 1f, 0f)) + new Vector3(0f, 50f, 0f);
        Assert.True(Vector3.Distance(expected, GameObject.Find("Flecha").transform.position) < 1f);
    }

    [Fact]
    public void ThePlayerWalksOntoTheBallAndCarriesIt()
    {
        StartMatch();
        PlayerController gouenji = Player("Gouenji");
        Kick(-5f, -4f, 0f, 0f);

        Input.SetAxis("Vertical", 1f);
        Wait(1f);
        Assert.Equal(gouenji.transform, Ball.Instance.lastPlayer);
        Assert.True(gouenji.IsControllingBall());
        // From (-5, -7) the player walks through the ball at y -4 and carries it on to about -2.1
        // in one second.
        Assert.InRange(gouenji.transform.position.y, -2.3f, -1.9f);
        Assert.Equal(gouenji.transform.position + gouenji.ballControlOffset, Ball.Instance.transform.position);
    }

    [Fact]
    public void HoldingFChargesAndReleasingShootsIntoTheRivalGoal()
    {
        StartMatch();
        PlayerController gouenji = GiveBall("Gouenji", 0.4f, 29f);
        Rival("Endou").transform.position = new Vector3(0.4f, 31f, 0f);
        Slider bar = Find<Slider>("ChargeBar");

        Input.Hold(KeyCode.F);
        Wait(0.5f);
        // Half a second fills about a quarter of the bar, so it is full after about 2 s; the super
        // shot test waits 2.1 s.
        Assert.InRange(bar.value, 0.2f, 0.3f);
        Input.Release(KeyCode.F);
        Engine.Frame();
        Assert.False(gouenji.IsControllingBall());
        Assert.Equal(0f, bar.value);
        Assert.InRange(BallBody.velocity.y, 9f, 11f);

        Wait(1f);
        Assert.Equal("1", Text("LocalScore"));
    }

    [Fact]
    public void AFullBarFiresTheSuperShot()
    {
        StartMatch();
        GiveBall("Gouenji", 0.4f, 25f);
        Input.Hold(KeyCode.F);
        Wait(2.1f);
        Input.Release(KeyCode.F);
        Engine.Frame();
        // Velocity magnitude is compared to two decimal places.
        Assert.Equal(Ball.Instance.superShotForce, BallBody.velocity.magnitude, 2);
    }

    [Fact]
    public void TheTechniqueButtonPlaysTheVideoPausedThenShootsIntoTheGoal()
    {
        StartMatch();
        GiveBall("Gouenji", 0.4f, 28f);
        Assert.Equal("tornado_de_fuego", Find<Image>("Tecnica1").sprite.name);
        Assert.Null(GameObject.Find("Tecnica2"));

        Click("Tecnica1");
        // The game is paused while the technique video plays.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Find<VideoPlayer>("VideoPanel").isPlaying);
        Wait(1.9f);
        // The shot has not been fired at 1.9 s, and the ball is free by 2.05 s.
        Assert.Equal("0", Text("LocalScore"));
        Wait(0.15f);
        Assert.False(Ball.Instance.IsControlled());
        Wait(1f);
        // Exactly one log line, so the shot fires once and not on every frame.
        Assert.Single(Regex.Matches(log.ToString(), "ConfinedShot disparado"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(GameObject.Find("VideoPanel"));
        Assert.Equal("1", Text("LocalScore"));
    }

    [Fact]
    public void TechniquesAndShotsNeedTheControlledPlayerWithTheBall()
    {
        StartMatch();
        // With nobody in control, neither a direct shot nor holding F moves the ball or the bar.
        Ball.Instance.NormalShot(new Vector3(0f, 36f, 0f));
        Input.Hold(KeyCode.F);
        Wait(0.5f);
        Assert.Equal(0f, Find<Slider>("ChargeBar").value);
        Assert.Equal(Vector2.zero, BallBody.velocity);

        // A rival carrying the ball blocks the technique: no pause and no video.
        Ball.Instance.ControlBall(Rival("Someoka").transform);
        Click("Tecnica1");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Ball.Instance.GetComponent<BallShoot>().uiVideoPlayer.isPlaying);

        GiveBall("Gouenji", 0f, 0f);
        // Gouenji has only Tecnica1, so index 3 is logged as out of range and the game does not
        // pause.
        Object.FindObjectOfType<ChargeBar>().SelectSuperTechnique(3);
        Assert.Contains("índice fuera de rango", log.ToString());
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void RPassesToTheNearestTeammateWhoTakesControl()
    {
        StartMatch();
        // Rivales con su propio PlayerController, más cerca que cualquier compañero
        PlayerController someoka = WithController("Someoka");
        WithController("Handa");
        // Someoka is 0.6 from Gouenji at (4, -7), nearer than Hiroto at (5, -7), who is 1.0 away;
        // the pass still goes to Hiroto.
        someoka.transform.position = new Vector3(4f, -6.4f, 0f);
        PlayerController gouenji = GiveBall("Gouenji", 4f, -7f);

        Press(KeyCode.R);
        Assert.False(gouenji.IsControllingBall());
        Assert.True(Find<Animator>("Gouenji").GetBool("playerpass"));
        Wait(0.6f);
        Assert.Equal("Hiroto", Ball.Instance.lastPlayer.name);
        Assert.Equal("Hiroto", GameManager.Instance.CurrentControlledPlayer.name);
        Assert.True(Player("Hiroto").IsControllingBall());

        // La tecla de pase no hace pasar a un rival que lleve el balón
        someoka.ControlBall(true);
        Ball.Instance.ControlBall(someoka.transform);
        Press(KeyCode.R);
        Wait(0.6f);
        Assert.Equal(someoka.transform, Ball.Instance.lastPlayer);
    }

    /// <summary>
    /// The added controller has no data of its own, so it gets the rival's.
    /// </summary>
    static PlayerController WithController(string rival)
    {
        PlayerController pc = Rival(rival).gameObject.AddComponent<PlayerController>();
        pc.playerData = Rival(rival).playerData;
        return pc;
    }

    [Fact]
    public void PassToPositionSendsTheBallAheadOfThePassersRun()
    {
        StartMatch();
        PlayerController gouenji = GiveBall("Gouenji", 0f, 0f);
        Input.SetAxis("Horizontal", 1f);
        Engine.Frame();

        Ball.Instance.PassToPosition(gouenji, new Vector3(0f, 10f, 0f), 10f);
        Assert.False(Ball.Instance.IsControlled());
        // With the passer running right, the ball gets a positive x speed on top of the pass
        // toward (0, 10).
        Assert.True(BallBody.velocity.x > 0f && BallBody.velocity.y > 9f);
    }

    [Fact]
    public void SpacePullsTheBallToThePlayer()
    {
        StartMatch();
        // BallPass is not on the ball in the scene; the frame lets the added component start.
        Ball.Instance.gameObject.AddComponent<BallPass>();
        Engine.Frame();
        PlayerController tobitaka = Player("Tobitaka");
        Kick(tobitaka.transform.position.x + 1f, tobitaka.transform.position.y, 0f, 0f);

        Press(KeyCode.Space);
        Wait(0.6f);
        Assert.Equal("Tobitaka", GameManager.Instance.CurrentControlledPlayer.name);
        Assert.True(tobitaka.IsControllingBall());
    }

    [Fact]
    public void EDribblesPastTheRivalsAround()
    {
        StartMatch();
        // Rivals were shifted 100 units along x, so Someoka is near (100, 7), one unit from here,
        // which is the one immobilized.
        GiveBall("Gouenji", 100f, 6f);
        PlayerDribble dribble = Find<PlayerDribble>("Gouenji");
        dribble.dribbleFailureChance = 0f;

        Press(KeyCode.E);
        Assert.True(dribble.IsDribbling);
        Assert.True(Find<Animator>("Gouenji").GetCurrentAnimatorStateInfo(0).IsName("DribbleAnimation"));
        Assert.Contains("Regate exitoso. Inmovilizados: 1", log.ToString());
        // The dribble ends within 3.1 s.
        Wait(3.1f);
        Assert.False(dribble.IsDribbling);
    }

    [Fact]
    public void QTacklesTheRivalWithTheBall()
    {
        StartMatch();
        OpponentAI someoka = Rival("Someoka");
        Ball.Instance.ControlBall(someoka.transform);
        PlayerController gouenji = Player("Gouenji");
        // Placed 0.3 to the side of the carrier, within tackle reach.
        gouenji.transform.position = someoka.transform.position + new Vector3(0.3f, 0f, 0f);
        Find<PlayerTackle>("Gouenji").tackleFailureChance = 0f;

        Press(KeyCode.Q);
        Assert.Equal(gouenji.transform, Ball.Instance.lastPlayer);
        Assert.True(gouenji.IsControllingBall());
        Assert.True(Find<Animator>("Gouenji").GetBool("TackleSuccess"));
    }

    [Fact]
    public void DribbleAndTackleCanFail()
    {
        StartMatch();
        OpponentAI someoka = Rival("Someoka");
        Ball.Instance.ControlBall(someoka.transform);
        Player("Gouenji").transform.position = someoka.transform.position;
        // A failure chance of 1 makes the tackle always fail, and the rival keeps the ball.
        Find<PlayerTackle>("Gouenji").tackleFailureChance = 1f;
        Press(KeyCode.Q);
        Assert.True(Find<Animator>("Gouenji").GetBool("TackleFail"));
        Assert.Equal(someoka.transform, Ball.Instance.lastPlayer);

        GiveBall("Gouenji", 0f, 0f);
        Find<PlayerDribble>("Gouenji").dribbleFailureChance = 1f;
        Press(KeyCode.E);
        Assert.False(Find<PlayerDribble>("Gouenji").IsDribbling);
        Assert.Contains("¡Fallaste el regate!", log.ToString());
    }

    [Fact]
    public void TheRivalChasesAndTakesTheLooseBall()
    {
        StartMatch(rivalsAway: false);
        Wait(2f);
        Assert.Equal("Someoka", Ball.Instance.lastPlayer.name);
    }

    [Fact]
    public void ARivalNearThePlayerStealsTheBallAndImmobilizesHim()
    {
        StartMatch(rivalsAway: false);
        // 1.5 below Someoka at (0, 7), close enough for him to steal the ball within half a
        // second.
        PlayerController gouenji = GiveBall("Gouenji", 0f, 5.5f);
        Wait(0.5f);
        Assert.Equal("Someoka", Ball.Instance.lastPlayer.name);
        Assert.False(gouenji.IsControllingBall());

        Vector3 stopped = gouenji.transform.position;
        Input.SetAxis("Horizontal", 1f);
        Wait(1f);
        // The immobilized player ignores input; his position does not change over one second.
        Assert.Equal(stopped, gouenji.transform.position);
    }

    [Fact]
    public void ARivalShootsIntoTheLocalGoalForTheVisitors()
    {
        StartMatch(rivalsAway: false);
        SomeokaWithTheBall(3f, -33.5f);

        Wait(1.5f);
        Assert.Contains("[Ball] NormalShot ejecutado", log.ToString());
        Assert.Equal("1", Text("VisitorScore"));
        Assert.Equal("0", Text("LocalScore"));
    }

    // Someoka con el balón en (x, y) y el portero lejos de su portería
    static void SomeokaWithTheBall(float x, float y)
    {
        // The local goal lies near y -36, so the keeper is sent far to the side.
        GameObject.Find("Portero Local").transform.position = new Vector3(-30f, -34f, 0f);
        Rival("Someoka").transform.position = new Vector3(x, y, 0f);
        Ball.Instance.ControlBall(Rival("Someoka").transform);
    }

    [Fact]
    public void ARivalShootsFromTheEdgeOfTheArea()
    {
        StartMatch();
        SomeokaWithTheBall(2.4f, -35f);
        Wait(0.2f);
        Assert.Contains("[Ball] NormalShot ejecutado", log.ToString());
    }

    [Fact]
    public void AShotThatEndsShortLeavesTheBallWithWhoeverCarriesItIntoTheArea()
    {
        StartMatch();
        SomeokaWithTheBall(0.4f, -10f);
        // A shot with force 5 toward the local goal stops short; only one ReleaseBall may be
        // logged over both steps.
        Ball.Instance.NormalShot(new Vector3(0.4f, -36.5f, 0f), 5f);
        Wait(0.6f);

        SomeokaWithTheBall(0.4f, -33f);
        Wait(0.5f);
        Assert.Single(Regex.Matches(log.ToString(), "ReleaseBall"));
    }

    [Fact]
    public void UncontrolledPlayersMoveUpWithTheBallFallBackAndStandStillAfterAGoal()
    {
        StartMatch();
        GiveBall("Gouenji", 0f, 0f);
        // Five seconds outlast the four-second wait, so Hiroto stays at his spawn point.
        Player("Hiroto").Immobilize(5f);
        Wait(4f);
        float attacking = Player("Kidou").transform.position.y;
        // With the team on the ball, Kidou moves up from his spawn at y -15 to above -2; once the
        // rival has it, he falls back below -10.
        Assert.True(attacking > -2f);
        Assert.Equal(new Vector3(5f, -7f, 0f), Player("Hiroto").transform.position);

        Ball.Instance.ControlBall(Rival("Someoka").transform);
        Wait(3f);
        Assert.True(Player("Kidou").transform.position.y < -10f);

        Ball.Instance.ReleaseBall();
        // A kick from y 33 upward at 10 goes into the rival goal and freezes the game.
        Kick(0.4f, 33f, 0f, 10f);
        Wait(0.5f);
        Assert.True(GameManager.Instance.IsGameFrozen);
        Vector3 frozen = Player("Kidou").transform.position;
        Wait(1f);
        Assert.Equal(frozen, Player("Kidou").transform.position);
    }

    [Fact]
    public void TheGoalkeeperClearsABallComingAtHisGoal()
    {
        StartMatch();
        Kick(0.4f, -29f, 0f, -8f);
        Wait(0.5f);
        Assert.Contains("Portero despeja", log.ToString());
        Assert.True(BallBody.velocity.y > 0f);

        // Ante un súper tiro que no alcanza, no vuelve a intentarlo en cada frame
        Wait(1f);
        // A super block chance of 0 forces the miss, and the single log line shows it is not
        // retried every frame.
        GameObject.Find("Portero Local").GetComponent<Goalkeeper>().superBlockChance = 0f;
        Kick(0.4f, -29f, 0f, -20f);
        Wait(0.3f);
        Assert.Single(Regex.Matches(log.ToString(), "Portero no alcanza"));
    }

    [Fact]
    public void AGoalFreezesEveryoneAndResetsThePositionsAfterTheDelay()
    {
        StartMatch();
        PlayerController gouenji = Player("Gouenji");
        gouenji.transform.position = new Vector3(3f, 3f, 0f);
        Kick(0.4f, 33f, 0f, 10f);
        Wait(0.5f);
        Assert.Equal("1", Text("LocalScore"));
        Assert.True(GameManager.Instance.IsGameFrozen);

        Input.SetAxis("Horizontal", 1f);
        Wait(1f);
        // While frozen, input does not move the player.
        Assert.Equal(new Vector3(3f, 3f, 0f), gouenji.transform.position);
        Input.SetAxis("Horizontal", 0f);
        // After 3.5 s in total the freeze is over: the ball is back at the origin and Gouenji at
        // his spawn point.
        Wait(2f);
        Assert.False(GameManager.Instance.IsGameFrozen);
        Assert.Equal(Vector3.zero, Ball.Instance.transform.position);
        Assert.Equal(new Vector3(-5f, -7f, 0f), gouenji.transform.position);
    }

    [Fact]
    public void NoGoalCountsWhileTheGoalIsLocked()
    {
        StartMatch();
        ScoreManager.Instance.GoalLocked = true;
        Kick(0.4f, 33f, 0f, 10f);
        Wait(0.5f);
        Assert.Equal("0", Text("LocalScore"));
    }

    [Fact]
    public void TheClockEndsTheMatchIntoTheHistory()
    {
        Click("Play");
        // Running time is 0.5 + 1.6 = 2.1 s, just over the 2 s duration; the 2 s spent paused do
        // not count.
        Object.FindObjectOfType<ScoreManager>().matchDuration = 2f;
        Wait(0.5f);
        Assert.Equal("00:01", Text("Timer"));
        ScoreManager.Instance.PauseMatch();
        Wait(2f);
        Assert.Equal("00:01", Text("Timer"));
        ScoreManager.Instance.ResumeMatch();

        Wait(1.6f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Click("History");
        // The ended match is saved as a 0 - 0 result and shown in the menu history.
        Assert.Equal("Raimon 0 - 0 Inazuma Japon", Text("HistoryText"));
    }
}
