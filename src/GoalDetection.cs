/*
 * Watches a trigger for an object carrying the ball tag, credits the goal to the side opposite
 * this goal, and after a delay puts the ball and the listed players back where they stood at
 * startup. Start caches the score keeper and the starting positions. The trigger handler slows the
 * ball, adds the goal and schedules ResetGame. ResetGame restores the positions, sets this
 * object's collider enabled and tells the score keeper the goal has been handled. Goals are
 * counted only while the score keeper exists and does not report the game as over.
 */
using UnityEngine;

public class GoalDetection : MonoBehaviour
{
    public string ballTag = "Ball";
    public Transform ballTransform;

    public Transform[] playerTransforms;
    public float slowDownFactor = 0.1f;
    public float resetDelay = 3f;

    private Vector3 initialBallPosition;
    /// <summary>
    /// Matches playerTransforms index for index; slots for null transforms keep the zero vector and
    /// are skipped again on reset.
    /// </summary>
    private Vector3[] initialPlayerPositions;

    public bool isLocalGoal;
    private ScoreManager scoreManager;

    private void Start()
    {
        scoreManager = FindObjectOfType<ScoreManager>();

        if (scoreManager == null)
        {
            Debug.LogError("ScoreManager no encontrado en la escena.");
            return;
        }

        if (ballTransform != null)
        {
            initialBallPosition = ballTransform.position;
        }
        else
        {
            Debug.LogWarning("Ball Transform no asignado en GoalDetection.");
        }

        if (playerTransforms != null && playerTransforms.Length > 0)
        {
            initialPlayerPositions = new Vector3[playerTransforms.Length];
            for (int i = 0; i < playerTransforms.Length; i++)
            {
                if (playerTransforms[i] != null)
                {
                    initialPlayerPositions[i] = playerTransforms[i].position;
                }
            }
        }
        else
        {
            Debug.LogWarning("Player Transforms no asignados en GoalDetection.");
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Debug.Log($"[GoalDetection] Colisión con '{other.tag}' a las {Time.time}");

        if (!other.CompareTag(ballTag))
            return;

        if (scoreManager != null && !scoreManager.IsGameOver)
        {
            Debug.Log("¡Gol detectado!");
            SlowDownBall();

            // isLocalGoal marks the local side's goal, so a ball entering it scores for the
            // visitors, and a ball entering the other goal scores for the locals.
            if (isLocalGoal)
                scoreManager.AddVisitorGoal();
            else
                scoreManager.AddLocalGoal();

            // The method is looked up by its name string after resetDelay seconds, so renaming
            // ResetGame without updating this string stops the reset from running.
            Invoke("ResetGame", resetDelay);
        }
    }

    public void SlowDownBall()
    {
        if (ballTransform == null)
            return;

        Rigidbody2D ballRb = ballTransform.GetComponent<Rigidbody2D>();
        if (ballRb != null)
        {
            // This scales the motion rather than zeroing it: with factor 0.1, a ball moving at 20
            // units per second drops to 2 and keeps drifting during the reset delay.
            ballRb.velocity *= slowDownFactor;
            ballRb.angularVelocity *= slowDownFactor;
            Debug.Log("El balón ha sido ralentizado.");
        }
    }

    public void ResetGame()
    {
        ResetBallPosition();
        ResetPlayerPositions();

        Collider2D triggerCol = GetComponent<Collider2D>();
        if (triggerCol != null)
            triggerCol.enabled = true;

        scoreManager.GoalProcessed();

        Debug.Log("[GoalDetection] Juego reseteado tras gol.");
    }

    private void ResetBallPosition()
    {
        if (ballTransform == null)
            return;

        Ball.Instance.ReleaseBall();
        ballTransform.position = initialBallPosition;

        Rigidbody2D ballRb = ballTransform.GetComponent<Rigidbody2D>();
        if (ballRb != null)
        {
            ballRb.velocity = Vector2.zero;
            ballRb.angularVelocity = 0f;
        }

        Debug.Log("Balón reiniciado a la posición inicial.");
    }

    private void ResetPlayerPositions()
    {
        if (playerTransforms == null || initialPlayerPositions == null)
            return;

        for (int i = 0; i < playerTransforms.Length; i++)
        {
            if (playerTransforms[i] != null)
            {
                playerTransforms[i].position = initialPlayerPositions[i];

                Rigidbody2D playerRb = playerTransforms[i].GetComponent<Rigidbody2D>();
                if (playerRb != null)
                {
                    playerRb.velocity = Vector2.zero;
                    playerRb.angularVelocity = 0f;
                }
            }
        }

        Debug.Log("Jugadores reiniciados a sus posiciones iniciales.");
    }
}
