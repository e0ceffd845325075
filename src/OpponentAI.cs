/*
 * Drives one rival footballer on a 2D pitch through its Rigidbody2D, acting on the shared Ball
 * singleton. On each physics step that isn't paused, a 0.1 s timer recomputes a formation target
 * from the rival's role, who holds the ball and the ball's height. EvaluateState then overrides
 * the behaviour state from possession and proximity, and the matching handler runs. All rivals
 * register in a static list, which is used to rank who is closest to the ball, to order same-role
 * teammates by spawn X and to pick pass receivers. Passing and immobilization run as coroutines
 * that pause the per-step logic through flags while they last.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class OpponentAI : MonoBehaviour
{
    [Header("Datos del rival (ScriptableObject)")]
    public PlayerData playerData;

    [Header("Movimiento")]
    public float arrivalThreshold = 0.1f;

    [Header("Movement & Ranges")]
    public float chaseRange = 5f;
    /// <summary>
    /// EvaluateState switches to InterceptPlayer only when the human ball carrier is closer than
    /// this.
    /// </summary>
    public float interceptRange = 2f;

    [Header("Decision Settings")]
    public float teammateProximityForShot = 3f;
    /// <summary>
    /// When this rival holds the ball and is closer than this to goal, EvaluateState chooses
    /// Shooting.
    /// </summary>
    public float shootingAreaRadius = 1.5f;
    /// <summary>
    /// Radius for counting human players as threats, both around this rival and around possible
    /// pass receivers; a receiver with any player inside it is skipped.
    /// </summary>
    public float threatRadius = 2f;

    [Header("Ball Control")]
    public Vector2 controlledBallOffset = new Vector2(-0.01f, -0.09f);

    // Estado y estadísticas
    private float speed, power, defense, goalkeeping, dribble, stamina, anticipation, passing;
    private Affinity affinity;
    private Vector3 startPosition;
    private float immobilizedTime;
    private bool isImmobilized;
    /// <summary>
    /// Number of immobilizations still running; only the last one to expire clears isImmobilized.
    /// </summary>
    private int immobilizations;
    /// <summary>
    /// Corners of the box SetRandomPatrolTarget draws from, one axis at a time.
    /// </summary>
    public Vector2 patrolAreaMin;
    public Vector2 patrolAreaMax;
    private float lastActionTime = -1f;
    public float maxPossessionTime = 3f;

    [Header("Attack")]
    public Transform goal;
    public float shootForce;
    public Transform goalkeeper;
    private Vector2 patrolTarget;
    private OpponentState currentState;
    private Ball ball;
    private bool isPassing;
    private float possessionTime;
    private float tackleRange;

    // Para gestionar la lista de todos los rivales en la escena.
    public static List<OpponentAI> allOpponents = new List<OpponentAI>();

    // -------------------------------------------------------------------------
    // REFERENCIAS PARA LA FORMACIÓN DINÁMICA (RIVAL)
    // -------------------------------------------------------------------------

    [Header("Posición")]
    public OpponentRole role;

    [Header("Formación Dinámica Rival (espejada)")]
    public float rivalOwnGoalY = 33f;
    public float rivalOpponentGoalY = -33f;

    /// <summary>
    /// These lerp factors are used only in the Neutral game state, for defenders, midfielders and
    /// forwards respectively.
    /// </summary>
    public float defenderRatio_R = 0.2f;
    public float midRatio_R = 0.5f;
    public float forwardRatio_R = 0.8f;

    [Header("Estado del juego IA (debug)")]
    public GameState currentGameState;

    /// <summary>
    /// Seconds between formation recomputes in FixedUpdate; the timer resets to 0 rather than
    /// subtracting, so leftover time is dropped.
    /// </summary>
    public float updateInterval_R = 0.1f;
    private float updateTimer_R;
    private Vector3 targetPosition_R;
    /// <summary>
    /// Spawn X; it orders same-role rivals left to right and is the base of their formation X.
    /// </summary>
    private float initialX_R;
    private Rigidbody2D rb;
    private float idleTimer = 0f;
    /// <summary>
    /// Position last seen moving; each step compares against it to detect a rival stuck for over a
    /// second.
    /// </summary>
    private Vector3 lastPositionCheck;
    private bool isCurrentlyDribbling = false;

    // -------------------------------------------------------------------------
    // INICIALIZACIÓN
    // -------------------------------------------------------------------------

    private void Awake()
    {
        startPosition = transform.position;
        // Added here and removed in OnDestroy so destroyed rivals leave the shared list.
        allOpponents.Add(this);
        rb = GetComponent<Rigidbody2D>();
        initialX_R = transform.position.x;
    }

    private void OnDestroy()
    {
        allOpponents.Remove(this);
    }

    void Start()
    {
        ball = Ball.Instance;
        SetRandomPatrolTarget();

        // Si "Porteria Local" no está en la escena, se mostrará un error.
        GameObject localGoal = GameObject.Find("Porteria Local");
        if (localGoal != null)
        {
            goal = localGoal.transform;
        }
        else
        {
            Debug.LogError("⚠️ Error: 'Porteria Local' no encontrada. Asegúrate de que el objeto exista en la escena.");
        }

        GameObject localGoalkeeper = GameObject.Find("Portero Local");
        if (localGoalkeeper != null)
        {
            goalkeeper = localGoalkeeper.transform;
        }
        else
        {
            Debug.LogError("⚠️ Error: 'Portero Local' no encontrado.");
        }

        if (playerData != null)
        {
            speed = playerData.speed;
            power = playerData.shot;
            dribble = playerData.dribble;
            defense = playerData.defense;
            goalkeeping = playerData.goalkeeping;
            stamina = playerData.stamina;
            anticipation = playerData.anticipation;
            passing = playerData.passing;
        }

        // Shot strength is half the shot stat, e.g. 80 gives 40, and Shoot passes it to
        // Ball.NormalShot.
        shootForce = power * 0.5f;
    }

    void FixedUpdate()
    {
        // While immobilized or mid-pass the whole decision loop is skipped; the coroutines clear
        // these flags.
        if (isImmobilized || isPassing) return;

        updateTimer_R += Time.fixedDeltaTime;

        // Every updateInterval_R seconds the zone-based state and the formation target are
        // recomputed; between updates the previous target is kept.
        if (updateTimer_R >= updateInterval_R)
        {
            updateTimer_R = 0f;
            DecideStateAndPosition_Rival();
        }

        // lastPositionCheck only advances once the rival has moved at least 0.01, so idleTimer
        // measures time spent stuck; after one second a random patrol point replaces the formation
        // target until the next recompute.
        if (Vector3.Distance(transform.position, lastPositionCheck) < 0.01f)
        {
            idleTimer += Time.fixedDeltaTime;
            if (idleTimer > 1f)
            {
                SetRandomPatrolTarget();
                targetPosition_R = patrolTarget;
                idleTimer = 0f;
            }
        }
        else
        {
            idleTimer = 0f;
            lastPositionCheck = transform.position;
        }

        // Only these states walk to the formation target; the others steer in their own handlers
        // below.
        if (currentState == OpponentState.Patrol ||
            currentState == OpponentState.InterceptPlayer ||
            currentState == OpponentState.PassBall)
        {
            MoveTowards(targetPosition_R);
        }

        // EvaluateState runs after the timed decision and can overwrite its state in the same
        // step, so the handler below acts on the evaluated state.
        EvaluateState();

        switch (currentState)
        {
            case OpponentState.Patrol: Patrol(); break;
            case OpponentState.ChaseBall: ChaseBall(); break;
            case OpponentState.InterceptPlayer: InterceptPlayer(); break;
            case OpponentState.PossessBall: PossessBall(); break;
            case OpponentState.DribbleAndAttack: DribbleAndAttack(); break;
            case OpponentState.Shooting: Shoot(); break;
            case OpponentState.DribblePast: DribblePast(); break;
            // PassBall does nothing here because the pass coroutine moves the ball, and
            // Immobilized needs no case because the early return covers it.
            case OpponentState.PassBall: break;
        }
    }

    // -------------------------------------------------------------------------
    // DECIDIR ESTADO Y POSICIÓN POR ZONA (ESPEJO DEL JUGADOR)
    // -------------------------------------------------------------------------

    private void DecideStateAndPosition_Rival()
    {
        // An Opponent-tagged holder means attack and any other holder means chase; a loose ball
        // decides by height: below -10 attack, above 10 chase, otherwise patrol.
        float ballY = Ball.Instance.transform.position.y;

        // Si la pelota está controlada por alguien
        if (Ball.Instance.IsControlled())
        {
            if (Ball.Instance.lastPlayer != null &&
                Ball.Instance.lastPlayer.CompareTag("Opponent"))
            {
                currentState = OpponentState.DribbleAndAttack;
            }
            else
            {
                currentState = OpponentState.ChaseBall;
            }
        }
        else
        {
            // A loose ball at y -12 gives DribbleAndAttack, at 12 ChaseBall and at 0 Patrol.
            currentState = ballY < -10f ? OpponentState.DribbleAndAttack :
                           (ballY > 10f ? OpponentState.ChaseBall : OpponentState.Patrol);
        }

        // The target uses the same ball height read at the start, so state and position agree.
        targetPosition_R = GetDynamicFormationPosition_Rival(ballY);
    }

    private Vector3 GetDynamicFormationPosition_Rival(float ballY)
    {
        Vector3 ballPosition = ball.transform.position;
        float baseY = 0f;

        // This is an 8-unit radius around the ball, not a true nearest check, so several rivals
        // can pass it at once.
        bool isNearestToBall = Vector3.Distance(transform.position, ballPosition) < 8f;

        // Zone bounds in world Y; only attackZoneMin and attackZoneMax change, for forwards in
        // attack, and they also bound the support-position clamp below.
        float defensiveZoneMax = 33f;
        float defensiveZoneMin = 0f;
        float midZoneMax = 0f;
        float midZoneMin = 15f;
        float attackZoneMax = 33f;
        float attackZoneMin = 15f;

        // This is the same test as Ataque in GetCurrentGameState_Rival, so rivalHasBall being true
        // implies gameState is Ataque.
        bool rivalHasBall = ball.IsControlled() &&
                            ball.lastPlayer != null &&
                            ball.lastPlayer.CompareTag("Opponent");

        GameState gameState = GetCurrentGameState_Rival();

        switch (role)
        {
            case OpponentRole.Defender:
                // Defender: Ataque gives Lerp(5,0,0.7)=1.5 and Defendiendo gives
                // Lerp(33,-5,0.3)=21.6; Neutral follows the ball from 33, e.g. ball at 0 with
                // ratio 0.2 gives 26.4.
                if (gameState == GameState.Ataque)
                {
                    baseY = Mathf.Lerp(defensiveZoneMin + 5f, midZoneMax, 0.7f);
                }
                else if (gameState == GameState.Defendiendo)
                {
                    baseY = Mathf.Lerp(defensiveZoneMax, midZoneMax - 5f, 0.3f);
                }
                else
                {
                    baseY = Mathf.Lerp(defensiveZoneMax, ballY, defenderRatio_R);
                }
                break;

            case OpponentRole.Midfielder:
                // Midfielder: Ataque gives Lerp(0,15,0.45)=6.75, Defendiendo gives
                // Lerp(28,-2,0.4)=16, and Neutral gives Lerp(-4,4,0.5)=0 with the default ratio.
                if (gameState == GameState.Ataque)
                {
                    baseY = Mathf.Lerp(midZoneMax, midZoneMin, 0.45f);
                }
                else if (gameState == GameState.Defendiendo)
                {
                    baseY = Mathf.Lerp(defensiveZoneMax - 5f, midZoneMax - 2f, 0.4f);
                }
                else
                {
                    baseY = Mathf.Lerp(midZoneMax - 4f, midZoneMax + 4f, midRatio_R);
                }
                break;

            case OpponentRole.Forward:
                // Forward: Ataque moves the zone to -33..-15 and takes 0.9 of it, giving -16.8;
                // Defendiendo gives -2.5, and Neutral gives Lerp(2,33,0.8)=26.8.
                if (gameState == GameState.Ataque)
                {
                    attackZoneMin = -33f;
                    attackZoneMax = -15f;
                    baseY = Mathf.Lerp(attackZoneMin, attackZoneMax, 0.9f);
                }
                else if (gameState == GameState.Defendiendo)
                {
                    baseY = Mathf.Lerp(midZoneMax, midZoneMax - 5f, 0.5f);
                }
                else
                {
                    baseY = Mathf.Lerp(midZoneMax + 2f, attackZoneMax, forwardRatio_R);
                }
                break;
        }

        // --- Comportamiento entre jugadores cercanos ---
        if (rivalHasBall && ball.lastPlayer != null && ball.lastPlayer != transform && isNearestToBall)
        {
            OpponentAI possessor = ball.lastPlayer.GetComponent<OpponentAI>();
            if (possessor != null)
            {
                int dist = Mathf.Abs((int)possessor.role - (int)this.role);
                if (dist <= 1)
                {
                    // E.g. holder at (0,0) and this rival at (3,0) give (-4,0), which the clamp
                    // below turns into (-4,15) for a defender or midfielder.
                    Vector3 offsetPos = possessor.transform.position -
                                        (transform.position - possessor.transform.position).normalized * 4f;
                    // Y is clamped to 15..33, or to -33..-15 for a forward in attack; returning
                    // here skips the staggering and jitter below.
                    offsetPos.y = Mathf.Clamp(offsetPos.y, attackZoneMin, attackZoneMax);
                    return offsetPos;
                }
            }
        }

        // --- Posiciones escalonadas existentes ---
        List<OpponentAI> allSameRole = allOpponents
            .Where(p => p.role == this.role)
            .OrderBy(p => p.initialX_R)
            .ToList();

        // Index among same-role rivals ordered by spawn X; e.g. three midfielders get 0, 1 and 2
        // from left to right.
        int myIndex = allSameRole.IndexOf(this);
        int totalSameRole = allSameRole.Count;

        float xSpacing = 2.5f;
        float ySpacing = 1.5f;

        float tacticalX = 0f;
        // Despite the name, this is added to Y: (index - count/2) * 1.5, so with three rivals
        // index 0 gets -2.25 and index 2 gets 0.75.
        float baseXOffset = (myIndex - (totalSameRole / 2f)) * ySpacing;

        // X spread around spawn X: defenders get (index-1.5)*2, so index 0 gets -3 and index 3
        // gets 3; midfielders get (index-1)*1.5 and forwards (index-1)*3.
        if (role == OpponentRole.Defender)
            tacticalX = (myIndex - 1.5f) * xSpacing * 0.8f;
        else if (role == OpponentRole.Midfielder)
            tacticalX = (myIndex - 1f) * xSpacing * 0.6f;
        else if (role == OpponentRole.Forward)
            tacticalX = (myIndex - 1f) * xSpacing * 1.2f;

        float finalX = initialX_R + tacticalX;

        baseY = baseY + baseXOffset;
        // Pulls the target 30% toward a point 15% of the way from the current Y to the ball; e.g.
        // base 26.4, current 20 and ball 0 give a blend of 17 and a result of 23.58.
        float blendY = Mathf.Lerp(transform.position.y, ballY, 0.15f);
        baseY = Mathf.Lerp(baseY, blendY, 0.3f);

        // Adds ±0.2 jitter on each axis at each recompute, so the target shifts slightly every 0.1
        // s.
        baseY += UnityEngine.Random.Range(-0.2f, 0.2f);
        return new Vector3(finalX + UnityEngine.Random.Range(-0.2f, 0.2f), baseY, 0f);
    }

    private GameState GetCurrentGameState_Rival()
    {
        // Also writes currentGameState so the inspector shows the latest result.
        if (ball.IsControlled())
        {
            if (ball.lastPlayer != null && ball.lastPlayer.CompareTag("Opponent"))
            {
                currentGameState = GameState.Ataque;
                return GameState.Ataque;
            }
            else
            {
                currentGameState = GameState.Defendiendo;
                return GameState.Defendiendo;
            }
        }
        else
        {
            currentGameState = GameState.Neutral;
            return GameState.Neutral;
        }
    }

    private PlayerController FindClosestPlayerThreat()
    {
        PlayerController closest = null;
        float minDist = float.MaxValue;
        // Only players strictly inside threatRadius count; the result is null when there are none.
        foreach (var player in PlayerController.allPlayers)
        {
            float d = Vector2.Distance(transform.position, player.transform.position);
            if (d < threatRadius && d < minDist)
            {
                minDist = d;
                closest = player;
            }
        }
        return closest;
    }

    private void DribblePast()
    {
        Vector2 dir = ((Vector2)goal.position - (Vector2)transform.position).normalized;
        // The side is rerolled on every call, which means every physics step spent in DribblePast.
        Vector2 offset = Vector2.Perpendicular(dir) * (UnityEngine.Random.value > 0.5f ? 1f : -1f);
        // The target is 1.2 units sideways plus 1.2 toward goal; MoveTowards covers only
        // speed*fixedDeltaTime of it per step.
        Vector2 dribbleTarget = (Vector2)transform.position + offset * 1.2f + dir * 1.2f;

        MoveTowards(dribbleTarget);
    }

    private void SetRandomPatrolTarget()
    {
        // Each axis is drawn independently between the patrolArea corners.
        patrolTarget = new Vector2(
            UnityEngine.Random.Range(patrolAreaMin.x, patrolAreaMax.x),
            UnityEngine.Random.Range(patrolAreaMin.y, patrolAreaMax.y)
        );
    }

    private void Patrol()
    {
        MoveTowards(targetPosition_R);
    }

    private void ChaseBall()
    {
        // Only the rival closest to the ball chases; every other one drops to Patrol.
        if (this != GetClosestOpponentToBall())
        {
            currentState = OpponentState.Patrol;
            return;
        }

        MoveTowards(ball.transform.position);

        // Takes a loose ball within 0.5 units; ControlBall receives this transform, which later
        // checks compare against ball.lastPlayer.
        if (Vector2.Distance(transform.position, ball.transform.position) < 0.5f && !ball.IsControlled())
        {
            ball.ControlBall(transform);
            currentState = OpponentState.PossessBall;
        }
    }

    private void InterceptPlayer()
    {
        PlayerController possessor = GetPlayerWithBall();

        if (possessor != null)
        {
            MoveTowards(possessor.transform.position);

            // Within 0.5 units the tackle succeeds without any stat roll: the ball is taken, the
            // player loses control and is frozen for 3 seconds.
            if (Vector2.Distance(transform.position, possessor.transform.position) < 0.5f)
            {
                ball.ControlBall(transform);
                possessor.ControlBall(false);
                possessor.Immobilize(3f);
                currentState = OpponentState.PossessBall;
            }
        }
        else
        {
            // With no human holder this behaves like ChaseBall, including the drop to Patrol for
            // rivals that are not closest.
            ChaseBall();
        }
    }

    void KeepBallAttached()
    {
        // Only the holding rival pins the ball, and velocity and spin are zeroed so the physics
        // step doesn't carry it off.
        if (ball.IsControlled() && ball.lastPlayer == transform)
        {
            ball.transform.position = transform.position + (Vector3)controlledBallOffset;

            Rigidbody2D ballRb = ball.GetComponent<Rigidbody2D>();
            if (ballRb)
            {
                ballRb.velocity = Vector2.zero;
                ballRb.angularVelocity = 0f;
            }
        }
    }

    private void DecideAfterPossession()
    {
        // Passes if any teammate qualifies and otherwise dribbles; StartCoroutine runs the pass up
        // to its first yield at once, so isPassing is already set when the state changes.
        OpponentAI teammate = FindBestTeammateToPass();
        if (teammate != null)
        {
            Debug.Log($"[IA] Pasando a {teammate.name}, velocidad de pase: {passing * 0.3f}");
            StartCoroutine(PassBallToTeammate(teammate));
            currentState = OpponentState.PassBall;
            return;
        }

        Debug.Log("[IA] Ningún compañero viable, driblando...");
        currentState = OpponentState.DribbleAndAttack;
    }

    private OpponentAI FindBestTeammateToPass()
    {
        OpponentAI best = null;
        float bestScore = float.MinValue;

        // Scans every registered rival, including immobilized ones.
        foreach (var teammate in allOpponents)
        {
            if (teammate == this) continue;
            float distance = Vector2.Distance(transform.position, teammate.transform.position);

            // Receivers more than 6 units away, or with any human player inside threatRadius, are
            // excluded.
            if (distance > 6f)
                continue;

            int nearbyEnemies = CountNearbyPlayers(teammate.transform.position, threatRadius);
            if (nearbyEnemies > 0)
                continue;

            float distScore = Mathf.Max(0, 6f - distance);
            // The score is closeness (6 - distance) plus a random 0..1, so teammates whose
            // distances differ by less than a unit can swap; e.g. at 2 and 2.5 units they score
            // 4+r and 3.5+r. The result is null when nobody qualifies.
            float tacticalScore = UnityEngine.Random.Range(0f, 1f);

            float score = distScore + tacticalScore;
            if (score > bestScore)
            {
                bestScore = score;
                best = teammate;
            }
        }

        return best;
    }

    private IEnumerator PassBallToTeammate(OpponentAI teammate)
    {
        // isPassing makes FixedUpdate return early until the pass is sent one frame later.
        isPassing = true;
        yield return null;
        ball.ReleaseBall();

        Vector2 teammatePos = teammate.transform.position;
        Vector2 teammateVel = teammate.GetComponent<Rigidbody2D>()?.velocity ?? Vector2.zero;

        // Lead pass: flight time is distance over pass speed, and the aim is where the teammate
        // will be after that time if its velocity holds; e.g. passing 50 gives speed 15, a 6-unit
        // pass takes 0.4 s, and a teammate running 5 u/s sideways is led by 2 units.
        float interceptTime = Vector2.Distance(transform.position, teammatePos) / (passing * 0.3f);
        Vector2 passTarget = (teammatePos + teammateVel * interceptTime - (Vector2)transform.position).normalized;

        float passSpeed = passing * 0.3f;

        // Only the direction is normalized; the speed is passing * 0.3 whatever the distance.
        ball.GetComponent<Rigidbody2D>().velocity = passTarget * passSpeed;

        isPassing = false;
    }

    private void DribbleAndAttack()
    {
        KeepBallAttached();

        // Looks the goal up by name again on every call; if it isn't found, the earlier goal
        // reference is kept.
        GameObject localGoal = GameObject.Find("Porteria Local");
        if (localGoal != null)
        {
            goal = localGoal.transform;
        }

        Vector2 dribbleDir = ((Vector2)goal.position - (Vector2)transform.position).normalized;

        // Aims at a point one unit ahead, so each call advances speed*fixedDeltaTime toward goal.
        MoveTowards(transform.position + (Vector3)dribbleDir);

        // Within 3 units of the goal it shoots if the angle is good, otherwise passes, and
        // otherwise steps back from goal in the same physics step.
        if (Vector2.Distance(transform.position, goal.position) < 3f)
        {
            if (HasGoodShootingAngle())
            {
                currentState = OpponentState.Shooting;
            }
            else
            {
                var teammate = FindBestTeammateToPass();
                if (teammate != null)
                {
                    StartCoroutine(PassBallToTeammate(teammate));
                    currentState = OpponentState.PassBall;
                }
                else
                {
                    Vector2 escapeDir = -dribbleDir;
                    MoveTowards(transform.position + (Vector3)escapeDir * 1f);
                }
            }
        }
    }

    private void Shoot()
    {
        if (ball == null) return;

        // The keeper is found by tag on each call, not through the goalkeeper field set in Start.
        GameObject localGoalkeeper = GameObject.FindGameObjectWithTag("Goalkeeper");

        if (localGoalkeeper == null)
        {
            Debug.LogWarning("No se encontró el portero con tag 'Goalkeeper'");
            return;
        }

        Vector2 goalkeeperPos = localGoalkeeper.transform.position;
        Vector2 goalPos = goal.position;

        Vector2 shootTarget;

        // The goal is taken as 3.5 wide and centred on goal.x, so the posts sit 1.75 to either
        // side.
        float goalLength = 3.5f;
        float goalMinX = goalPos.x - goalLength / 2f;
        float goalMaxX = goalPos.x + goalLength / 2f;

        float scoreMargin = 0.5f;

        // Keeper within 0.5 of the centre means a random post; otherwise the post opposite the
        // keeper is chosen, e.g. goal at x 0 and keeper at x -1 give the post at x 1.75.
        if (Mathf.Abs(goalkeeperPos.x - goalPos.x) <= scoreMargin)
        {
            shootTarget = UnityEngine.Random.value < 0.5f
                ? new Vector2(goalMinX, goalPos.y)
                : new Vector2(goalMaxX, goalPos.y);
        }
        else if (goalkeeperPos.x < goalPos.x)
        {
            shootTarget = new Vector2(goalMaxX, goalPos.y);
        }
        else
        {
            shootTarget = new Vector2(goalMinX, goalPos.y);
        }

        ball.NormalShot(shootTarget, shootForce);

        // Returns to Patrol right after the shot, whether or not it scores.
        currentState = OpponentState.Patrol;
    }

    private void EvaluateState()
    {
        // This rival holds the ball: Shooting when within shootingAreaRadius, otherwise
        // DribbleAndAttack.
        if (ball.IsControlled() && ball.lastPlayer == transform)
        {
            // El tiro, la posesión y el regate a un rival los decide su propia acción
            if (currentState != OpponentState.Shooting && currentState != OpponentState.PossessBall && currentState != OpponentState.DribblePast)
                currentState = Vector2.Distance(transform.position, goal.position) < shootingAreaRadius ?
                    OpponentState.Shooting : OpponentState.DribbleAndAttack;
        }
        else if (ball.IsControlled() && ball.lastPlayer.CompareTag("Player"))
        {
            // A human holds the ball: intercept only inside interceptRange; outside it, the state
            // set by the timed decision stays.
            var possessor = GetPlayerWithBall();
            if (possessor && Vector2.Distance(transform.position, possessor.transform.position) < interceptRange)
                currentState = OpponentState.InterceptPlayer;
        }
        else
        {
            // Loose ball, or ball held by another rival: the rival closest to the ball chases and
            // the rest patrol.
            currentState = this == GetClosestOpponentToBall() ? OpponentState.ChaseBall : OpponentState.Patrol;
        }
    }

    private void MoveTowards(Vector2 target)
    {
        Vector2 pos = transform.position;
        Vector2 dir = target - pos;

        // Inside arrivalThreshold the body stops; otherwise it moves a fixed speed*fixedDeltaTime
        // through MovePosition, e.g. speed 5 at 0.02 s per step moves 0.1 units per step.
        if (dir.magnitude < arrivalThreshold)
        {
            rb.velocity = Vector2.zero;
            return;
        }

        dir.Normalize();
        Vector2 newPos = pos + dir * speed * Time.fixedDeltaTime;

        rb.MovePosition(newPos);
    }

    private bool ResolveDuelWithPlayer(PlayerController target)
    {
        // Each side adds a random bonus up to its anticipation, and ties go to the player because
        // the test is strict; e.g. defense 60 against dribble 70 needs the rolls to make up more
        // than 10.
        float myDefenseScore = defense + UnityEngine.Random.Range(0f, anticipation);
        float theirDribbleScore = target.playerData.dribble +
                                  UnityEngine.Random.Range(0f, target.playerData.anticipation);

        return myDefenseScore > theirDribbleScore;
    }

    private int CountNearbyPlayers(Vector2 pos, float radius)
    {
        int count = 0;
        foreach (var player in PlayerController.allPlayers)
        {
            // Counts players strictly inside the radius, over every registered PlayerController.
            if (Vector2.Distance(player.transform.position, pos) < radius)
                count++;
        }
        return count;
    }

    private void RegisterActionTime()
    {
        lastActionTime = Time.time;
    }

    private PlayerController GetPlayerWithBall()
    {
        // Returns the PlayerController whose transform is ball.lastPlayer while the ball is
        // controlled, and null otherwise.
        return PlayerController.allPlayers.FirstOrDefault(p =>
            ball.IsControlled() && ball.lastPlayer == p.transform);
    }

    private OpponentAI GetClosestOpponentToBall()
    {
        // Ranks all registered rivals, including immobilized ones; ties keep list order because
        // OrderBy is stable.
        return allOpponents.OrderBy(o => Vector2.Distance(o.transform.position, ball.transform.position)).FirstOrDefault();
    }

    public void RestoreControl()
    {
        // Resets to Patrol and re-enables the component; the immobilizations counter is left as it
        // is.
        currentState = OpponentState.Patrol;
        isImmobilized = false;
        this.enabled = true;
    }

    public void ResetPosition()
    {
        // Moves the transform straight to the spawn point recorded in Awake.
        transform.position = startPosition;
        currentState = OpponentState.Patrol;
        possessionTime = 0f;
    }

    public bool IsDribbling()
    {
        return isCurrentlyDribbling;
    }

    private OpponentAI FindNearestOpponentAIWithBall()
    {
        // Among colliders within tackleRange, keeps the nearest rival that is the ball's current
        // holder.
        Collider2D[] nearby = Physics2D.OverlapCircleAll(transform.position, tackleRange);

        float closestDist = Mathf.Infinity;
        OpponentAI closestAI = null;

        foreach (var c in nearby)
        {
            OpponentAI ai = c.GetComponent<OpponentAI>();
            if (ai == null) continue;

            if (ball.IsControlled() && ball.lastPlayer == ai.transform)
            {
                float dist = Vector2.Distance(transform.position, ai.transform.position);
                if (dist < closestDist)
                {
                    closestDist = dist;
                    closestAI = ai;
                }
            }
        }

        return closestAI;
    }

    private void PossessBall()
    {
        KeepBallAttached();

        // Keeps carrying the ball toward goal before weighing the threat.
        Vector2 dir = ((Vector2)goal.position - (Vector2)transform.position).normalized;
        MoveTowards((Vector2)transform.position + dir);

        PlayerController closestDefender = FindClosestPlayerThreat();
        bool defenderPresent = closestDefender != null &&
                               Vector2.Distance(transform.position, closestDefender.transform.position) < threatRadius;

        if (defenderPresent)
        {
            // The dribble chance is dribbleScore / total, and each human within threatRadius adds
            // 5 to the pass side; e.g. dribble 60, passing 50, anticipation 40 and one nearby
            // player give 80 against 67, about a 54% chance of DribblePast.
            float dribbleScore = dribble + anticipation * 0.5f;
            float passingScore = passing + anticipation * 0.3f;

            int nearbyDefenders = CountNearbyPlayers(transform.position, threatRadius);
            passingScore += nearbyDefenders * 5f;

            float totalScore = dribbleScore + passingScore;

            // Evitar división por cero
            float roll = totalScore == 0 ? 0 : dribbleScore / totalScore;

            if (UnityEngine.Random.value < roll)
                currentState = OpponentState.DribblePast;
            else
                DecideAfterPossession();
        }
        else
        {
            // No threat nearby, so the rival carries on attacking.
            currentState = OpponentState.DribbleAndAttack;
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        // Shows the tackleRange radius that FindNearestOpponentAIWithBall searches.
        Gizmos.DrawWireSphere(transform.position, tackleRange);
    }

    public void Immobilize(float duration)
    {
        // Each call starts its own timer, and overlapping calls keep the rival frozen until the
        // last one ends; e.g. 3 s at time 0 and 2 s at time 2 hold it until time 4.
        StartCoroutine(ImmobilizeCoroutine(duration));
    }

    private IEnumerator ImmobilizeCoroutine(float duration)
    {
        isImmobilized = true;
        immobilizations++;
        // Velocity is zeroed because FixedUpdate returns early while frozen and would not stop the
        // body otherwise.
        rb.velocity = Vector2.zero;

        currentState = OpponentState.Immobilized;

        yield return new WaitForSeconds(duration);

        // Sigue inmovilizado mientras quede otra inmovilización en curso
        if (--immobilizations > 0) yield break;
        isImmobilized = false;
        currentState = OpponentState.Patrol;
    }

    private bool HasGoodShootingAngle()
    {
        Vector2 toGoal = ((Vector2)goal.position - (Vector2)transform.position).normalized;
        float yDist = Mathf.Abs(transform.position.y - goal.position.y);
        float xDist = Mathf.Abs(transform.position.x - goal.position.x);
        // Rejects spots more than 2 units from the goal in Y yet within 1.5 in X, and spots over 1
        // unit below the goal's Y; e.g. with the goal at (0,0), (1,3) fails, (2,3) passes and
        // (2,-1.5) fails.
        bool tooFarToCenterX = yDist > 2f && xDist < 1.5f;
        bool wrongPositionY = transform.position.y < goal.position.y - 1f;
        return !tooFarToCenterX && !wrongPositionY;
    }

    public static void ReactivateAllOpponents()
    {
        // Tras un gol siguen parados hasta que GameManager reanude el juego
        if (GameManager.Instance != null && GameManager.Instance.IsGameFrozen) return;

        // Uses a scene search rather than allOpponents; each rival found returns to Patrol and is
        // enabled.
        OpponentAI[] opponents = FindObjectsOfType<OpponentAI>();
        foreach (var opponent in opponents)
        {
            opponent.RestoreControl();
            opponent.enabled = true;
        }

        Debug.Log("[OpponentAI] Todos los oponentes reactivados.");
    }

    private Vector3 GetTriangleSupportPosition(OpponentAI possessor, int supportIndex)
    {
        Vector2 ballPos = Ball.Instance.transform.position;

        // Builds two support spots 1.5 ahead of the ball toward goal and 1.5 to either side; e.g.
        // ball (0,0) and goal (0,-10) give (1.5,-1.5) for index 0 and (-1.5,-1.5) for index 1, and
        // any other index returns the ball position.
        Vector2 dirToGoal = ((Vector2)goal.position - ballPos).normalized;
        Vector2 diagonal = Vector2.Perpendicular(dirToGoal).normalized;

        float diagDistance = 1.5f;
        float forwardOffset = 1.5f;

        Vector2 offset = Vector2.zero;
        if (supportIndex == 0)
            offset = (dirToGoal * forwardOffset) + (diagonal * diagDistance);
        else if (supportIndex == 1)
            offset = (dirToGoal * forwardOffset) - (diagonal * diagDistance);

        return ballPos + offset;
    }

    private Vector3 GetStaggeredPosition(Vector2 referencePoint, int index, int total)
    {
        float backwardOffset = 1.2f;
        float sideSpacing = 1.6f;

        // The centre is an integer, so with 3 slots index 1 stays at the reference point while
        // indexes 0 and 2 shift one step each way.
        int center = total / 2;
        int offsetIndex = index - center;

        // Despite the name, this axis points from the reference point to the ball; each step is
        // 1.6 along it and 1.2 sideways, and a reference point on the ball gives a zero axis, so
        // the point itself is returned.
        Vector2 toGoal = ((Vector2)Ball.Instance.transform.position - referencePoint).normalized;
        Vector2 perpendicular = Vector2.Perpendicular(toGoal).normalized;

        return referencePoint + (toGoal * offsetIndex * sideSpacing) + (perpendicular * offsetIndex * backwardOffset);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, arrivalThreshold);
    }
}

// Rol táctico (en este orden: la IA resta sus valores para ver si dos rivales son de líneas vecinas)
public enum OpponentRole
{
    Defender,
    Midfielder,
    Forward
}

// Estados de la IA rival
public enum OpponentState
{
    Patrol,
    ChaseBall,
    InterceptPlayer,
    PossessBall,
    DribbleAndAttack,
    Shooting,
    DribblePast,
    PassBall,
    /// <summary>
    /// Set only by ImmobilizeCoroutine; FixedUpdate has no case for it because it returns early
    /// while frozen.
    /// </summary>
    Immobilized
}

// Estado del juego visto por la IA rival
public enum GameState
{
    /// <summary>
    /// Ataque means an Opponent-tagged object holds the ball, Defendiendo means anyone else holds
    /// it, and Neutral means it is loose.
    /// </summary>
    Ataque,
    Defendiendo,
    Neutral
}
