/*
 * Keeps one ball that a player can hold or that flies freely under physics. While held, the ball
 * is kinematic and is placed at the holder's offset. Each shot or pass sets a velocity toward a
 * target and then calls ReleaseBall, which clears the holder and refuses new control for half a
 * second. Coroutines then either keep the ball inside a goal box near y 32..36.5 or -36.5..-32, or
 * brake it. Trigger contact with Out_-tagged edges turns the ball back into the field and slows
 * it. ControlBall and OnTriggerEnter2D both read the shared fields lastPlayer, isInShot,
 * isSuperShot and controlDisableUntil.
 */
using UnityEngine;
using System.Collections;



public class Ball : MonoBehaviour
{
    /// <summary>
    /// The first Awake sets this, and the confinement coroutines reach their own state through it.
    /// </summary>
    public static Ball Instance { get; private set; }
    private Rigidbody2D rb;
    /// <summary>
    /// A non-null value means the ball is held; ReleaseBall and ControlBall(null) clear it.
    /// </summary>
    public Transform lastPlayer;
    /// <summary>
    /// IsAvailable compares this with controlCooldown to decide when a held ball can be taken.
    /// </summary>
    private float lastControlTime;

    [Header("Shot Settings")]
    [SerializeField] public float normalShotForce = 17f;
    [SerializeField] public float superShotForce = 25f;
    [SerializeField] private float stopThreshold = 0.1f;
    [SerializeField] private LayerMask interceptionLayer;
    private float controlCooldown = 0.5f;
    [SerializeField] private float moveDuration = 0.5f;
    [SerializeField] private float interceptionRadius = 0.5f;
    [SerializeField] private float passForce = 10f;

    [Header("Control Offset")]
    [Tooltip("Offset aplicado al balón cuando está controlado (se usa si no hay PlayerController).")]
    public Vector3 controlOffset = new Vector3(0f, -0.5f, 0f);
    /// <summary>
    /// While true, ControlBall and the trigger handoff refuse to give the ball to anyone.
    /// </summary>
    [HideInInspector] public bool isInShot = false;


    public Game.ShotData.ShotStats shotStats;

    public bool isSuperShot = false;
    /// <summary>
    /// SuperShot records this, and DampenSuperShot measures distance from it.
    /// </summary>
    private Vector3 shotOrigin;

    /// <summary>
    /// This is a Time.time deadline. Before it passes, ControlBall and the trigger handoff do
    /// nothing.
    /// </summary>
    private float controlDisableUntil = 0f;

    private void Awake()
    {
        // A second Ball destroys its own GameObject. Continuous collision detection lets fast
        // shots still hit thin triggers.
        if (Instance == null)
        {
            Instance = this;
            rb = GetComponent<Rigidbody2D>();
            rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            Debug.Log("[Ball] Instancia asignada, Rigidbody obtenido y colisión continua.");
        }
        else Destroy(gameObject);
    }

    public bool IsAvailable()
    {
        // Example: a player takes the ball at t=10, so IsAvailable stays false until after t=10.5.
        // After that another player can take it.
        return lastPlayer == null || (Time.time - lastControlTime > controlCooldown);
    }

    public bool IsControlled()
    {
        return lastPlayer != null;
    }

    public void ControlBall(Transform playerTransform)
    {
        // Both guards return before any state changes, so a refused call leaves the ball moving as
        // before.
        if (isInShot || Time.time < controlDisableUntil)
        {
            return;
        }

        lastPlayer = playerTransform;
        lastControlTime = Time.time;

        // The ball is stopped and made kinematic, so physics no longer moves it. Its position is
        // then set directly from the holder.
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0f;
        rb.isKinematic = true;

        transform.rotation = Quaternion.identity;

        if (playerTransform != null)
        {
            PlayerController pc = playerTransform.GetComponent<PlayerController>();
            if (pc != null)
            {
                // The PlayerController offset wins; controlOffset is used only when the holder has
                // no PlayerController.
                transform.position = playerTransform.position + pc.ballControlOffset;

                // Asignar referencia a BallShoot
                var bs = GetComponent<BallShoot>();
                if (bs != null)
                {
                    bs.SetCurrentPlayer(pc);
                }
            }
            else
            {
                transform.position = playerTransform.position + controlOffset;
            }
            Debug.Log("[Ball] Control asignado a " + playerTransform.name);

            // Every control change searches the scene for the ChargeBar.
            ChargeBar chargeBar = Object.FindObjectOfType<ChargeBar>();
            if (chargeBar != null)
            {
                // Se actualiza la referencia del jugador actual para que tome su ataqueLevel, etc.
                chargeBar.SetCurrentPlayer(playerTransform.gameObject);
            }
        }
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {

        // Each Out_ tag forces one velocity component to point back into the field, whatever its
        // sign was. For example, Out_Left turns vx = -6 into 6.
        if (collision.CompareTag("Out_Left"))
        {
            rb.velocity = new Vector2(Mathf.Abs(rb.velocity.x), rb.velocity.y);
        }
        else if (collision.CompareTag("Out_Right"))
        {
            rb.velocity = new Vector2(-Mathf.Abs(rb.velocity.x), rb.velocity.y);
        }
        else if (collision.CompareTag("Out_Top"))
        {
            rb.velocity = new Vector2(rb.velocity.x, -Mathf.Abs(rb.velocity.y));
        }
        else if (collision.CompareTag("Out_Bottom"))
        {
            rb.velocity = new Vector2(rb.velocity.x, Mathf.Abs(rb.velocity.y));
        }

        // Solo los límites del campo (Out_*) hacen rebotar y frenar el balón
        bool isBoundary = collision.tag.StartsWith("Out_");
        // After the ball turns back, its speed is cut to 5% for a super shot or 20% otherwise, and
        // then FrenarTrasRebote brakes it. Example: a speed of 25 becomes 1.25 or 5. Non-boundary
        // triggers skip both branches.
        if (isBoundary && isSuperShot)
        {
            rb.velocity = new Vector2(rb.velocity.x * 0.05f, rb.velocity.y * 0.05f);
            StartCoroutine(FrenarTrasRebote());
        }
        else if (isBoundary)
        {
            rb.velocity = new Vector2(rb.velocity.x * 0.2f, rb.velocity.y * 0.2f);
            StartCoroutine(FrenarTrasRebote());
        }

        // 🛑 Bloqueo de colisiones si se acaba de soltar el balón
        if (isInShot || Time.time < controlDisableUntil)
            return;

        // 🔄 Solo permitir el cambio de control si no estamos en un tiro
        PlayerController pc = collision.GetComponent<PlayerController>();
        // A player takes the ball on contact only if the ball is free or its cooldown has passed,
        // and only inside that player's ControlRange.
        if (pc != null && IsAvailable() && Vector2.Distance(transform.position, pc.transform.position) < pc.ControlRange)
        {
            pc.ControlBall(true);
            ControlBall(pc.transform);
            Debug.Log("[Ball] Control reasignado por colisión con " + pc.name);
        }

    }


    public void NormalShot(Vector3 targetPosition)
{
    // This overload uses the default force of 17.
    NormalShot(targetPosition, normalShotForce);
}

public void NormalShot(Vector3 targetPosition, float shotForce)
    {
        if (!IsControlled()) return;

        isInShot = true;
        // The speed always equals shotForce. Example: a target 3 units straight up with force 17
        // gives velocity (0, 17).
        rb.velocity = (targetPosition - transform.position).normalized * shotForce;
        Debug.Log("[Ball] NormalShot ejecutado, velocidad: " + rb.velocity);
        ReleaseBall();
        // The sign of the target's y picks the goal box: above zero uses y 32..36.5, and zero or
        // below uses -36.5..-32.
        if (targetPosition.y > 0f)
        {
            StartCoroutine(ConfineBallInArea());
        }
        else
        {
            StartCoroutine(ConfineBallInAreaNegative());
        }
    }


    public void SuperShot(Vector3 targetPosition)
    {
        if (!IsControlled()) return;

        // The origin is stored before the ball moves, so DampenSuperShot's distance check starts
        // from the shooter.
        shotOrigin = transform.position;
        isInShot = true;
        isSuperShot = true;

        rb.velocity = (targetPosition - transform.position).normalized * superShotForce;
        Debug.Log("[Ball] SuperShot ejecutado, velocidad: " + rb.velocity);

        ReleaseBall();

        // Confinamiento según la dirección del disparo
        if (targetPosition.y > 0f)
        {
            StartCoroutine(ConfineBallInArea());
        }
        else
        {
            StartCoroutine(ConfineBallInAreaNegative());
        }

        // Secuencia de daming, rebote y frenado
        StartCoroutine(DampenSuperShot());
    }





    // Pase tradicional: el balón se desplaza hasta el receptor indicado
    public void PassBall(PlayerController passer, PlayerController receiver)
    {
        // The ball is moved by interpolation in a coroutine, not by physics.
        StartCoroutine(MoveBallToReceiver(receiver));
    }

    // Pase manual a una posición cualquiera (sin chequear PlayerController en el destino)
    public void PassToPosition(PlayerController passer, Vector3 targetPosition, float power)
    {
        // Passing null zeroes the velocity, makes the body kinematic and clears the holder, unless
        // a shot or the cooldown blocks it. ReleaseBall then makes the body dynamic again.
        ControlBall(null);
        Vector3 movementOffset = Vector3.zero;
        if (passer != null)
        {
            // The pass leads the passer's movement by half its direction. Example: moving along
            // (1,0) shifts the aim 0.5 to the right.
            movementOffset = new Vector3(passer.CurrentMoveDirection.x, passer.CurrentMoveDirection.y, 0f) * 0.5f;
        }
        // The direction is normalized so that power alone sets the speed.
        Vector3 direction = (targetPosition + movementOffset - transform.position).normalized;
        rb.velocity = direction * power;
        Debug.Log("[Ball] Pase a posición ejecutado, velocidad: " + rb.velocity);
        ReleaseBall();
    }
 /// <summary>
 /// Runs in two phases. First it waits, checking each fixed step, until the ball is inside the box,
 /// and gives up if someone holds the ball or it has stopped. Then it clamps the ball to the box
 /// each step.
 /// </summary>
 private IEnumerator ConfineBallInArea()
{
    float minX = -4f;
    float maxX = 4.85f;
    float minY = 32f;
    float maxY = 36.5f;

    float dampingBounce = 0.1f;
    // Damping applies per fixed step. Example: 0.98 turns a speed of 10 into 9.8.
    float continuousDamping = isSuperShot ? 0.95f : 0.98f;

    // Esperar a que el balón ENTRE en el área
    while (!(transform.position.x >= minX && transform.position.x <= maxX &&
             transform.position.y >= minY && transform.position.y <= maxY))
    {
        yield return new WaitForFixedUpdate();
        // El tiro acabó antes de llegar al área: alguien tiene el balón o se ha parado
        if (IsControlled() || IsStopped()) yield break;
    }

    Debug.Log("[ConfineBallInArea] Balón ha entrado en el área confinada.");

    // Una vez dentro, comienza a revisar límites y frenar
    while (true)
    {
        Vector3 pos = transform.position;
        Vector2 vel = rb.velocity;
        bool rebote = false;

        // Rebote en XY cuando estamos DENTRO de los límites del área
        if (pos.x < minX)
        {
            pos.x = minX;
            // A bounce keeps 10% of the speed, pointing inward. Example: vx = -8 at minX becomes
            // 0.8.
            vel.x = Mathf.Abs(vel.x) * dampingBounce;
            rebote = true;
        }
        else if (pos.x > maxX)
        {
            pos.x = maxX;
            vel.x = -Mathf.Abs(vel.x) * dampingBounce;
            rebote = true;
        }

        // Only the lower y edge bounces. The ball can leave through the top toward the goal.
        if (pos.y < minY)
        {
            pos.y = minY;
            vel.y = Mathf.Abs(vel.y) * dampingBounce;
            rebote = true;
        }

        // *Importante*: Ya NO rebotamos con Y = maxY. Si el balón supera maxY,
        // ya está por encima de la portería.
        // Cortamos la velocidad y salimos, para que el balón ya no rebote en dicho eje.
        if (pos.y >= maxY + 0.2f)
        {
            // Above y = 36.7, the ball is stopped and released, and the shot state is cleared so
            // players can react.
            rb.velocity = Vector2.zero;
            Instance.ReleaseBall(); 
            Instance.isInShot = false; // ESTA línea libera los controles de remate
            Debug.Log("[ConfineBallInArea] El balón ya debería estar dentro del goal trigger.");
            yield break;
        }

        // Aplicar cambios de posición y velocidad si hubo rebote
        if (rebote)
        {
            // Position and velocity are written back only after a clamp, so the physics result
            // stands in every other step.
            transform.position = pos;
            rb.velocity = vel;
            Debug.Log("[ConfineBallInArea] Rebote aplicado. Posición: " + pos + 
                      " | Nueva velocidad: " + rb.velocity);
        }

        // Aplicar damping si la velocidad vertical es baja
        if (rb.velocity.y < 0.2f)
        {
            // Damping applies only while vy is below 0.2, which includes any downward motion.
            rb.velocity *= continuousDamping;
        }

        // Si la velocidad es casi nula, detenemos el balón
        if (rb.velocity.magnitude < 0.1f)
        {
            // Below 0.1 the ball is stopped and the coroutine ends, leaving the holder and
            // cooldown as they were.
            rb.velocity = Vector2.zero;
            Debug.Log("[ConfineBallInArea] Velocidad mínima alcanzada. Balón detenido.");
            yield break;
        }

        yield return new WaitForFixedUpdate();
    }
}

    /// <summary>
    /// Mirrors the upper box for y -36.5..-32, but bounces on both y edges and damps in every step.
    /// </summary>
    private IEnumerator ConfineBallInAreaNegative()
{
    float minX = -4f;
    float maxX = 4.85f;
    float minY = -36.5f;
    float maxY = -32f;

    float dampingBounce = 0.1f;
    // Here the damping is 0.95 for every shot type.
    float continuousDamping = 0.95f;

    while (!(transform.position.x >= minX && transform.position.x <= maxX &&
             transform.position.y >= minY && transform.position.y <= maxY))
    {
        yield return new WaitForFixedUpdate();
        // El tiro acabó antes de llegar al área: alguien tiene el balón o se ha parado
        if (IsControlled() || IsStopped()) yield break;
    }
    Debug.Log("[ConfineBallInAreaNegative] Balón ha entrado en el área confinada.");

    while (true)
    {
        Vector3 pos = transform.position;
        Vector2 vel = rb.velocity;
        bool rebote = false;

        // Rebote en los ejes X, Y
        if (pos.x < minX)
        {
            pos.x = minX;
            vel.x = Mathf.Abs(vel.x) * dampingBounce;
            rebote = true;
        }
        else if (pos.x > maxX)
        {
            pos.x = maxX;
            vel.x = -Mathf.Abs(vel.x) * dampingBounce;
            rebote = true;
        }

        // Both y edges bounce, so the ball cannot leave this box through y.
        if (pos.y > maxY)
        {
            pos.y = maxY;
            vel.y = -Mathf.Abs(vel.y) * dampingBounce;
            rebote = true;
        }
        else if (pos.y < minY)
        {
            pos.y = minY;
            vel.y = Mathf.Abs(vel.y) * dampingBounce;
            rebote = true;
        }

        if (rebote)
        {
            transform.position = pos;
            rb.velocity = vel;
            Debug.Log("[ConfineBallInAreaNegative] Rebote aplicado. Posición: " + pos + " | Nueva velocidad: " + rb.velocity);
        }

        // Example: from a speed of 10, it takes about 90 steps at 0.95 to fall below 0.1.
        rb.velocity *= continuousDamping;

        if (rb.velocity.magnitude < 0.1f)
        {
            rb.velocity = Vector2.zero;
            Debug.Log("[ConfineBallInAreaNegative] Velocidad mínima alcanzada. Balón detenido.");

            // When the ball stops, the holder, the shot flags and the cooldown are all cleared, so
            // anyone can take it at once.
            Instance.ReleaseBall();
            Instance.isInShot = false;
            Instance.controlDisableUntil = 0f;

            yield break;
        }

        yield return new WaitForFixedUpdate();
    }
}

    
    /// <summary>
    /// Works like NormalShot, but always confines the ball to the upper box, whatever the target.
    /// </summary>
    public void ConfinedShot(Vector3 targetPosition, float shotForce)
    {
        if (!IsControlled()) return;
        rb.velocity = (targetPosition - transform.position).normalized * shotForce;
        Debug.Log("[Ball] ConfinedShot disparado, velocidad inicial: " + rb.velocity);
        ReleaseBall();
        StartCoroutine(ConfineBallInArea());
    }



    /// <summary>
    /// Makes the body dynamic and clears the holder, isInShot and isSuperShot. It then opens the
    /// refusal window that ControlBall and OnTriggerEnter2D check.
    /// </summary>
    public void ReleaseBall()
    {
        lastPlayer = null;
        rb.isKinematic = false;
        Debug.Log("[Ball] ReleaseBall: Balón liberado, rb.isKinematic = " + rb.isKinematic);

        isInShot = false;
        isSuperShot = false;
        // Example: a release at t=12 means control is refused until t=12.5.
        controlDisableUntil = Time.time + 0.5f; // Ajusta el valor para más o menos tiempo
    }

    public bool IsStopped()
    {
        return rb.velocity.magnitude < stopThreshold;
    }

    /// <summary>
    /// The target is recomputed every frame, so the ball follows a receiver who is moving. Progress
    /// uses Time.deltaTime.
    /// </summary>
    private IEnumerator MoveBallToReceiver(PlayerController receiver)
{
    Vector3 startPos = transform.position;
    float elapsedTime = 0f;

    // Calcula la posición objetivo inicial con su offset
    Vector3 targetPos = receiver.transform.position + receiver.ballControlOffset;

    while (elapsedTime < moveDuration)
    {
        elapsedTime += Time.deltaTime;
        // Actualiza la posición objetivo en cada frame (en caso de que el jugador se mueva durante el tiro)
        targetPos = receiver.transform.position + receiver.ballControlOffset;
        // On the last frame elapsedTime/moveDuration can go past 1, but Vector3.Lerp clamps t to
        // [0,1].
        transform.position = Vector3.Lerp(startPos, targetPos, elapsedTime / moveDuration);
        yield return null;
    }

    // The ball snaps to the target so it ends exactly at the receiver's offset.
    transform.position = targetPos;
    receiver.ControlBall(true);
    // ControlBall still applies its isInShot and cooldown guard here.
    ControlBall(receiver.transform);
    GameManager.Instance.EnableControl(receiver.gameObject);
    Debug.Log("[Ball] Pase completado al receptor " + receiver.name);
}

    /// <summary>
    /// Puts the ball at rest at the world origin. It then clears the cooldown that ReleaseBall set,
    /// so control is open at once.
    /// </summary>
    public void ResetBallState()
    {
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0f;
        transform.position = Vector3.zero;
        Debug.Log("[Ball] ResetBallState: Balón reiniciado.");

        // Liberar el balón y reiniciar los controles
        ReleaseBall();
        isInShot = false;
        controlDisableUntil = 0f;
    }

    private IEnumerator DampenSuperShot()
    {
        float dampingFactor = 0.88f;
        float minSpeed = 0.15f;
        float rebotePenalty = 0.2f;

        float elapsed = 0f;

        bool reboteDetectado = false;

        while (isSuperShot)
        {
            elapsed += Time.fixedDeltaTime;

            // Rebote en borde lateral (simplificado)
            if ((Mathf.Abs(rb.velocity.x) < 0.05f || Mathf.Abs(rb.velocity.y) < 0.05f) && !reboteDetectado)
            {
                // A near-zero component is treated as a rebound, and the speed is cut to 20% once.
                // After that the speed halves each step; otherwise it drops by 0.88 per step.
                rb.velocity *= rebotePenalty;
                reboteDetectado = true;
                Debug.Log("[DampenSuperShot] Rebote detectado. Penalizando velocidad.");
            }
            else if (reboteDetectado)
            {
                rb.velocity *= 0.5f;
            }
            else
            {
                rb.velocity *= dampingFactor;
            }

            // Beyond 4 units from shotOrigin, an extra 0.7 applies. With 0.88, the ball keeps
            // 0.616 of its speed per step.
            float dist = Vector3.Distance(transform.position, shotOrigin);
            if (dist > 4f)
            {
                rb.velocity *= 0.7f;
                Debug.Log("[DampenSuperShot] Velocidad reducida por distancia. Distancia: " + dist);
            }

            // Below 0.15, the ball is stopped and both shot flags are cleared, which also ends the
            // loop.
            if (rb.velocity.magnitude < minSpeed)
            {
                rb.velocity = Vector2.zero;
                isSuperShot = false;
                isInShot = false;
                Debug.Log("[DampenSuperShot] SuperShot detenido por velocidad mínima.");
                yield break;
            }

            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Waits 0.2 s of scaled time, then halves the speed each fixed step until it is 0.1 or less.
    /// Example: 1.25 → 0.625 → 0.3125 → 0.156 → 0.078 takes four steps.
    /// </summary>
    private IEnumerator FrenarTrasRebote()
    {
        float tiempoAntesFreno = 0.2f;
        yield return new WaitForSeconds(tiempoAntesFreno);

        float damping = 0.5f;

        while (rb.velocity.magnitude > 0.1f)
        {
            rb.velocity *= damping;
            yield return new WaitForFixedUpdate();
        }

        rb.velocity = Vector2.zero;
        isSuperShot = false;
        isInShot = false;
        Debug.Log("[Ball] Balón detenido tras rebote.");
    }


}

namespace Game.ShotData
{
    // Datos del último tiro del balón (nada los lee todavía)
    [System.Serializable]
    public class ShotStats
    {
    }
}
