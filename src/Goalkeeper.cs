using UnityEngine;

public class Goalkeeper : MonoBehaviour
{
    [Header("Datos del portero (ScriptableObject)")]
    public PlayerData playerData;

    [Header("Parámetros de Movimiento")]
    public float speed = 3f;
    public float detectionRange = 7f;
    public float interceptRange = 2f;
    public float maxGoalkeeperArea = 5f;

    [Header("Parámetros de Despeje")]
    public float kickForce = 10f;
    public float kickCooldown = 1f;

    [Header("Parámetros para Super Tiros")]
    public float superShotThreshold = 15f;      // Velocidad para considerar un super tiro
    public float superShotInterceptRange = 3f;  // Radio para interceptar súper tiros
    public float predictionTime = 0.5f;         // Tiempo de anticipación
    [Range(0f, 1f)]
    public float superBlockChance = 0.5f;       // Probabilidad de interceptar un super tiro

    [Header("Referencias y Posiciones")]
    public Transform ball;
    public Transform goalPosition;

    private Rigidbody2D ballRigidbody;
    private bool canKick = true;
    private Vector2 lastBallVelocity;

    void Start()
    {
        if (ball != null)
        {
            ballRigidbody = ball.GetComponent<Rigidbody2D>();
        }
        if (ballRigidbody == null)
        {
            Debug.LogError("El balón no tiene Rigidbody2D.");
        }
    }

    void Update()
    {
        // Without a ball Rigidbody2D (missing or unassigned ball), the keeper does nothing every
        // frame.
        if (goalPosition == null || ballRigidbody == null)
            return;

        // Guarda la velocidad actual del balón
        lastBallVelocity = ballRigidbody.velocity;

        float ballSpeed = lastBallVelocity.magnitude;

        // Si el balón está muy cerca, lo despeja
        if (Vector3.Distance(transform.position, ball.position) <= interceptRange && canKick)
        {
            // Si es un super tiro, puede fallar el despeje
            StopAndKickBall(ballSpeed >= superShotThreshold);
            return;
        }

        // Si detecta un súper tiro, se anticipa a su trayectoria
        if (ballSpeed >= superShotThreshold)
        {
            HandleSuperShot();
            return;
        }

        // Si el balón se mueve hacia la portería:
        if (IsBallApproaching())
        {
            // Si va muy rápido puede aumentar la velocidad de reacción
            float dynamicSpeed = speed * (ballSpeed > superShotThreshold * 0.5f ? 1.5f : 1f);
            AnticipateBall(dynamicSpeed);
            return;
        }

        // Si el balón está en el área de decisión:
        if (IsBallInRange())
        {
            FollowBallLateral();
            return;
        }

        // Si no hay balón cerca, vuelve a la portería
        ReturnToGoal();
    }

    // ************************************
    // MANEJO DE SÚPER TIROS
    // ************************************
    void HandleSuperShot()
    {
        // Predice la posición futura del balón
        Vector3 predictedPosition = ball.position + (Vector3)ballRigidbody.velocity * predictionTime;
        predictedPosition.x = Mathf.Clamp(
            predictedPosition.x,
            goalPosition.position.x - maxGoalkeeperArea,
            goalPosition.position.x + maxGoalkeeperArea
        );

        // Only x changes. The keeper keeps its own y and z, as in every movement method.
        Vector3 target = new Vector3(predictedPosition.x, transform.position.y, transform.position.z);

        transform.position = Vector3.MoveTowards(
            transform.position,
            target,
            speed * Time.deltaTime
        );
    }

    // ************************************
    // FUNCIONES PRINCIPALES
    // ************************************
    bool IsBallInRange()
    {
        float distance = Vector3.Distance(transform.position, ball.position);
        return distance <= detectionRange;
    }

    bool IsBallApproaching()
    {
        Vector2 directionToGoal = goalPosition.position - ball.position;
        // Balls at speed 1 or less never count as approaching. A dot above 0.8 means within about
        // 37 degrees of the goal direction.
        if (ballRigidbody.velocity.magnitude > 1f)
        {
            float dot = Vector2.Dot(ballRigidbody.velocity.normalized, directionToGoal.normalized);
            return dot > 0.8f;
        }
        return false;
    }

    void AnticipateBall(float moveSpeed)
    {
        // Se posiciona lateralmente para anticiparse a la trayectoria
        Vector3 targetPosition = new Vector3(ball.position.x, transform.position.y, transform.position.z);
        targetPosition.x = Mathf.Clamp(
            targetPosition.x,
            goalPosition.position.x - maxGoalkeeperArea,
            goalPosition.position.x + maxGoalkeeperArea
        );

        transform.position = Vector3.MoveTowards(
            transform.position,
            targetPosition,
            moveSpeed * Time.deltaTime
        );
    }

    void FollowBallLateral()
    {
        Vector3 targetPosition = new Vector3(ball.position.x, transform.position.y, transform.position.z);
        targetPosition.x = Mathf.Clamp(
            targetPosition.x,
            goalPosition.position.x - maxGoalkeeperArea,
            goalPosition.position.x + maxGoalkeeperArea
        );

        transform.position = Vector3.MoveTowards(
            transform.position,
            targetPosition,
            speed * Time.deltaTime
        );
    }

    void StopAndKickBall(bool isSuper)
    {
        // Also guards direct calls, since Update already checks canKick.
        if (!canKick)
            return;

        // En caso de súper tiro, se da una probabilidad de fallo
        if (isSuper && Random.value > superBlockChance)
        {
            Debug.Log("Portero no alcanza el super tiro.");
            // A miss also starts the cooldown, so the keeper does not reroll every frame while the
            // ball is in range.
            StartCoroutine(KickCooldown());
            return;
        }

        // Detén el balón
        ballRigidbody.velocity = Vector2.zero;
        ballRigidbody.angularVelocity = 0f;

        Vector2 direction;
        if (Mathf.Abs(lastBallVelocity.x) > 0.1f)
        {
            // Sends the ball back along x. An incoming x velocity of +3 gives direction (-1, 0).
            direction = new Vector2(-Mathf.Sign(lastBallVelocity.x), 0f);
        }
        else
        {
            direction = ((Vector2)(ball.position - goalPosition.position)).normalized;
            // A ball exactly at goalPosition gives a zero vector, so it is cleared upward instead.
            if (direction.magnitude < 0.1f)
                direction = Vector2.up;
        }

        // Si es super tiro, usar fuerza mayor de despeje
        float finalKickForce = kickForce * (isSuper ? 2f : 1f);

        // Despeja
        ballRigidbody.AddForce(direction * finalKickForce, ForceMode2D.Impulse);
        Debug.Log($"Portero despeja con fuerza {finalKickForce} y dirección {direction}.");

        StartCoroutine(KickCooldown());
    }

    System.Collections.IEnumerator KickCooldown()
    {
        canKick = false;
        yield return new WaitForSeconds(kickCooldown);
        canKick = true;
    }

    void ReturnToGoal()
    {
        Vector3 targetPosition = new Vector3(goalPosition.position.x, transform.position.y, transform.position.z);
        transform.position = Vector3.MoveTowards(
            transform.position,
            targetPosition,
            speed * Time.deltaTime
        );
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, detectionRange);

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, interceptRange);

        // Dibuja un segundo rango para los súper tiros
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, superShotInterceptRange);

        // The goal area circle is drawn only when a goal is assigned.
        if (goalPosition)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(goalPosition.position, maxGoalkeeperArea);
        }
    }
}
