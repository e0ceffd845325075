/*
 * Builds in code the two scenes the engine loads by name. Register hands each builder to
 * Engine.AddScene. Each builder creates objects, attaches components and wires fields and button
 * listeners the way the editor would. Small helpers create named, parented, optionally tagged
 * objects, add zero-gravity physics bodies and make trigger boxes, and SetField fills private
 * serialized fields by reflection. BuildMatch creates, in this order, the team data, prefabs,
 * pitch, goals, keeper, HUD, managers, charge bar and arrow, and ties them to each other through
 * public fields.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

// Lo que guardan las escenas de Unity y el cableado del editor, escrito en código:
// "Menu" (índice 0) y "Match" (índice 1).
public static class Scenes
{
    public static void Register()
    {
        Engine.AddScene("Menu", BuildMenu);
        Engine.AddScene("Match", BuildMatch);
    }

    static GameObject Create(string name, Transform parent = null, string tag = null)
    {
        var go = new GameObject(name);
        // A null parent leaves the object at the root of the scene.
        go.transform.parent = parent;
        // A null tag leaves the object's default tag untouched.
        if (tag != null) go.tag = tag;
        return go;
    }

    static T Create<T>(string name, Transform parent) where T : Component => Create(name, parent).AddComponent<T>();

    /// <summary>
    /// Each button gets its own object under the given parent, with exactly one listener added.
    /// </summary>
    static Button CreateButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        var button = Create<Button>(name, parent);
        button.onClick.AddListener(onClick);
        return button;
    }

    // Un campo privado con [SerializeField], como lo deja el inspector
    static void SetField(object target, string field, object value)
        => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    static void BuildMenu()
    {
        // The MainCamera tag is what Camera.main looks for.
        var camera = Create("Main Camera", null, "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        camera.AddComponent<MenuAudioListener>();

        // The Canvas is the parent of the manager object and of every panel.
        Transform canvas = Create("Canvas").AddComponent<Canvas>().transform;
        var manager = Create("MenuManager", canvas);
        var menu = manager.AddComponent<MenuController>();
        // The four menu components share one object.
        var audio = manager.AddComponent<AudioManager>();
        var resolution = manager.AddComponent<ResolutionManager>();
        var history = manager.AddComponent<MatchHistoryManager>();

        menu.mainMenuPanel = Create("MainMenuPanel", canvas);
        menu.settingsPanel = Create("SettingsPanel", canvas);
        menu.historyPanel = Create("HistoryPanel", canvas);
        menu.controlsPanel = Create("ControlsPanel", canvas);
        menu.socialmediaIpanel = Create("SocialPanel", canvas);
        // Only the controls panel starts inactive; the other four panels are created active.
        menu.controlsPanel.SetActive(false);

        Transform main = menu.mainMenuPanel.transform;
        CreateButton("Play", main, menu.PlayMatch);
        CreateButton("Settings", main, menu.OpenSettings);
        CreateButton("History", main, menu.OpenHistory);
        CreateButton("Controls", main, menu.OpenControls);
        // The social panel is opened by a lambda rather than by a MenuController method.
        CreateButton("Social", main, () => menu.socialmediaIpanel.SetActive(true));
        CreateButton("Exit", main, menu.ExitGame);

        Transform settings = menu.settingsPanel.transform;
        // MenuController and AudioManager receive the same slider, so a change from either side
        // goes through one control.
        menu.volumeSlider = audio.volumeSlider = Create<Slider>("Volume", settings);
        menu.resolutionDropdown = resolution.resolutionDropdown = Create<Dropdown>("Resolution", settings);
        // Selecting an entry calls SetResolution with the new index, so Program's "select
        // Resolution N" reaches it.
        menu.resolutionDropdown.onValueChanged.AddListener(menu.SetResolution);
        CreateButton("Back", settings, menu.BackToMenu);

        var historyText = Create<TextMeshProUGUI>("HistoryText", menu.historyPanel.transform);
        // historyText is private, so it is set by reflection. If that field were renamed, GetField
        // would return null and this call would throw.
        SetField(history, "historyText", historyText);
        CreateButton("Back", menu.historyPanel.transform, menu.BackToMenu);

        Create<TextMeshProUGUI>("ControlsText", menu.controlsPanel.transform).text =
            "Ejes: moverse | F: tirar (mantener para cargar) | R: pase | E: regate | Q: entrada | Tab: cambiar de jugador";
        CreateButton("Back", menu.controlsPanel.transform, menu.BackToMenu);

        Transform social = menu.socialmediaIpanel.transform;
        // OpenLink sits on the social panel itself, and its four methods back the buttons below.
        var links = social.gameObject.AddComponent<OpenLink>();
        CreateButton("Twitter", social, links.OpenTwitter);
        CreateButton("Twitch", social, links.OpenTwitch);
        CreateButton("YouTube", social, links.OpenYouTube);
        CreateButton("Discord", social, links.OpenDiscord);
        CreateButton("Back", social, menu.BackToMenu);
    }

    /// <summary>
    /// The asset name and playerName get the same string. With no techniques passed, params gives
    /// an empty array rather than null.
    /// </summary>
    static PlayerData Player(string name, PlayerRole role, Affinity affinity, params PlayerSuperTechnique[] techniques)
    {
        var data = ScriptableObject.CreateInstance<PlayerData>();
        data.name = data.playerName = name;
        data.playerRole = role;
        data.affinity = affinity;
        data.superTechniques = techniques;
        return data;
    }

    static TeamData Team(string name, params PlayerData[] players)
    {
        var team = ScriptableObject.CreateInstance<TeamData>();
        // The asset name and teamName get the same string.
        team.name = team.teamName = name;
        team.players = players;
        return team;
    }

    /// <summary>
    /// Adds a zero-gravity Rigidbody2D, a circle collider of the given radius and a SpriteRenderer;
    /// the renderer is also what makes Program.Show print the object's position.
    /// </summary>
    static GameObject Body(GameObject go, float radius)
    {
        go.AddComponent<Rigidbody2D>().gravityScale = 0f;
        go.AddComponent<CircleCollider2D>().radius = radius;
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    /// <summary>
    /// Makes a root-level trigger box. depth shifts the collider along y only. For example, the
    /// local goal's -1 moves its 2-unit-tall box from centre y -36.5 down to -37.5.
    /// </summary>
    static BoxCollider2D Trigger(string name, Vector2 position, Vector2 size, string tag = null, float depth = 0f)
    {
        var collider = Create(name, null, tag).AddComponent<BoxCollider2D>();
        collider.transform.position = position;
        collider.size = size;
        collider.offset = new Vector2(0f, depth);
        collider.isTrigger = true;
        return collider;
    }

    static void BuildMatch()
    {
        var tornado = ScriptableObject.CreateInstance<SuperTechnique>();
        tornado.name = tornado.techniqueName = "Tornado de Fuego";
        tornado.techniqueType = TechniqueType.Shot;
        tornado.techniquePower = 30f;
        tornado.techniqueAffinity = Affinity.Fuego;
        tornado.buttonSprite = new Sprite { name = "tornado_de_fuego" };
        var tornadoShot = new PlayerSuperTechnique { superTechnique = tornado, techniqueVideo = new VideoClip("tornado_de_fuego.mp4", 2.0) };

        // Of the five local players, only Gouenji carries a super technique, which is the Tornado
        // de Fuego shot built above.
        TeamData local = Team("Inazuma Japon",
            Player("Tobitaka", PlayerRole.Defensa, Affinity.Aire),
            Player("Kabeyama", PlayerRole.Defensa, Affinity.Tierra),
            Player("Kidou", PlayerRole.Mediocentro, Affinity.Aire),
            Player("Gouenji", PlayerRole.Delantero, Affinity.Fuego, tornadoShot),
            Player("Hiroto", PlayerRole.Delantero, Affinity.Aire));
        // The rival side includes a Portero, Endou, whom the prefab mapping below treats as a
        // defender.
        TeamData rival = Team("Raimon",
            Player("Endou", PlayerRole.Portero, Affinity.Tierra),
            Player("Kazemaru", PlayerRole.Defensa, Affinity.Aire),
            Player("Kurimatsu", PlayerRole.Defensa, Affinity.Tierra),
            Player("Handa", PlayerRole.Mediocentro, Affinity.Planta),
            Player("Someoka", PlayerRole.Delantero, Affinity.Planta));

        // Prefabs
        GameObject playerPrefab = Body(GameObject.Prefab("Jugador"), 0.5f);
        // One Animator on the player prefab is shared by PlayerDribble and PlayerPass.
        var animator = playerPrefab.AddComponent<Animator>();
        playerPrefab.AddComponent<PlayerController>();
        playerPrefab.AddComponent<PlayerAI>();
        playerPrefab.AddComponent<PlayerDribble>().playerAnimator = animator;
        playerPrefab.AddComponent<PlayerTackle>();
        playerPrefab.AddComponent<PlayerPass>().playerAnimator = animator;
        // Un prefab rival por línea, con su rol en el inspector
        var opponentPrefabs = new GameObject[3];
        // The three roles are used as indices into the three-slot array, so each must cast to 0, 1
        // or 2.
        foreach (OpponentRole role in new[] { OpponentRole.Defender, OpponentRole.Midfielder, OpponentRole.Forward })
        {
            opponentPrefabs[(int)role] = Body(GameObject.Prefab("Rival " + role), 0.5f);
            opponentPrefabs[(int)role].AddComponent<OpponentAI>().role = role;
        }
        foreach (PlayerData data in rival.players)
        {
            // Delantero goes to slot 2 and Mediocentro to slot 1. Every other role, including the
            // Portero Endou, goes to slot 0.
            data.playerPrefab = opponentPrefabs[data.playerRole == PlayerRole.Delantero ? 2 : data.playerRole == PlayerRole.Mediocentro ? 1 : 0];
        }

        // Campo
        var camera = Create("Main Camera", null, "MainCamera");
        // The camera's z of -10 matches the follow offset, so the view doesn't jump in depth when
        // following starts.
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.AddComponent<Camera>();
        var follow = camera.AddComponent<CameraFollow>();
        follow.offset = new Vector3(0f, 0f, -10f);

        // The ball is tagged Ball, has half the radius of a player and a trigger collider, and is
        // the camera's follow target.
        var ball = Body(Create("ball", null, "Ball"), 0.25f);
        ball.GetComponent<CircleCollider2D>().isTrigger = true;
        ball.GetComponent<Rigidbody2D>().drag = 0.5f;
        ball.AddComponent<Ball>();
        var shoot = ball.AddComponent<BallShoot>();
        // BallShoot's rb is set explicitly to the ball's own Rigidbody2D.
        shoot.rb = ball.GetComponent<Rigidbody2D>();
        follow.target = ball.transform;

        // The goals sit at y -36.5 for the local side and +36.5 for the visitor side, each 8.85
        // wide and offset by -1 and +1 toward their ends.
        var localGoal = Trigger("Porteria Local", new Vector2(0.4f, -36.5f), new Vector2(8.85f, 2f), null, -1f).gameObject.AddComponent<GoalDetection>();
        localGoal.ballTransform = ball.transform;
        // The goal detector starts with no player transforms.
        localGoal.playerTransforms = new Transform[0];
        localGoal.isLocalGoal = true;
        var visitorGoal = Trigger("Porteria Visitante", new Vector2(0.4f, 36.5f), new Vector2(8.85f, 2f), null, 1f);
        visitorGoal.gameObject.AddComponent<GoalTrigger>().isVisitorGoal = false;
        // Four out-of-bounds triggers, each tagged with its own name, frame the pitch. The sides
        // are at x ±11, 2 wide and 80 tall. The ends are at y ±39.5, 24 wide, just beyond the
        // goals at ±36.5.
        Trigger("Out_Left", new Vector2(-11f, 0f), new Vector2(2f, 80f), "Out_Left");
        Trigger("Out_Right", new Vector2(11f, 0f), new Vector2(2f, 80f), "Out_Right");
        Trigger("Out_Top", new Vector2(0f, 39.5f), new Vector2(24f, 2f), "Out_Top");
        Trigger("Out_Bottom", new Vector2(0f, -39.5f), new Vector2(24f, 2f), "Out_Bottom");

        // The keeper has a collider and a sprite but no Rigidbody2D. It stands at y -34, 2.5 units
        // in front of the local goal.
        var keeper = Create("Portero Local", null, "Goalkeeper");
        keeper.transform.position = new Vector3(0.4f, -34f, 0f);
        keeper.AddComponent<CircleCollider2D>().radius = 0.5f;
        keeper.AddComponent<SpriteRenderer>();
        var goalkeeper = keeper.AddComponent<Goalkeeper>();
        // The keeper's data is created on its own and is not part of the local TeamData.
        goalkeeper.playerData = Player("Tachimukai", PlayerRole.Portero, Affinity.Tierra);
        goalkeeper.ball = ball.transform;
        goalkeeper.goalPosition = localGoal.transform;

        // Interfaz
        var hud = Create("HUD").AddComponent<Canvas>();
        // The score manager's three texts are children of the HUD canvas.
        var score = Create("ScoreManager").AddComponent<ScoreManager>();
        score.localScoreText = Create<TextMeshProUGUI>("LocalScore", hud.transform);
        score.visitorScoreText = Create<TextMeshProUGUI>("VisitorScore", hud.transform);
        score.timerText = Create<TextMeshProUGUI>("Timer", hud.transform);

        var videoPanel = Create("VideoPanel", hud.transform);
        shoot.uiVideoPlayer = videoPanel.AddComponent<VideoPlayer>();
        shoot.videoPanel = videoPanel;
        shoot.scoreCanvas = hud;
        // The panel is hidden only after BallShoot holds references to it and its VideoPlayer.
        videoPanel.SetActive(false);

        // Equipos y reglas: los gestores antes que GameManager
        var formation = Create("FormationManager").AddComponent<FormationManager>();
        formation.ball = ball.transform;
        formation.goalOwn = localGoal.transform;
        formation.goalEnemy = visitorGoal.transform;
        var localManager = Create("MatchManager").AddComponent<MatchManager>();
        localManager.localTeam = local;
        localManager.defaultPlayerPrefab = playerPrefab;
        var rivalManager = Create("RivalMatchManager").AddComponent<RivalMatchManager>();
        rivalManager.rivalTeam = rival;
        // The default opponent prefab is slot 0, the Defender one.
        rivalManager.defaultOpponentPrefab = opponentPrefabs[0];
        var game = Create("GameManager").AddComponent<GameManager>();
        // GameManager starts with empty player and opponent arrays.
        game.players = new GameObject[0];
        game.opponents = new GameObject[0];
        game.ball = ball;

        var chargeBar = Create("ChargeBar", hud.transform);
        var bar = chargeBar.AddComponent<ChargeBar>();
        bar.chargeSlider = chargeBar.AddComponent<Slider>();
        // Two technique buttons are made. ChargeBar.SetCurrentPlayer hides those beyond the
        // player's number of techniques.
        bar.techniqueButtons = new SuperTechniqueButton[2];
        for (int i = 0; i < bar.techniqueButtons.Length; i++)
        {
            var button = Create<Button>("Tecnica" + (i + 1), hud.transform);
            button.gameObject.AddComponent<Image>();
            bar.techniqueButtons[i] = button.gameObject.AddComponent<SuperTechniqueButton>();
        }

        var indicator = Create("Indicador", hud.transform);
        var arrow = Create("Flecha", indicator.transform).AddComponent<RectTransform>();
        arrow.gameObject.AddComponent<Image>();
        // arrowRectTransform is private, so reflection sets it. The same arrow object is also
        // handed to BallShoot.
        SetField(indicator.AddComponent<IndicatorArrowController>(), "arrowRectTransform", arrow);
        shoot.arrowObject = arrow.gameObject;
    }
}
