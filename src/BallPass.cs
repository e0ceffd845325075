/*
 * Passes the ball to one player chosen by tag. When Space is pressed and the ball is within 1.5
 * units of that player, it slides to the player over 0.5 s. Control is then handed over through
 * PlayerController and GameManager. Separately, any velocity below stopThreshold is zeroed every
 * frame.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody2D))]
public class BallPass : MonoBehaviour
{
    [Header("Passing Settings")]
    public float stopThreshold = 0.1f;

    [Tooltip("Referencia al Transform del jugador destino. Si no se asigna, se buscará automáticamente el primer objeto con la etiqueta 'Player'.")]
    public Transform playerTransform;

    private Rigidbody2D rb;

    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();

        // The tag lookup runs only in Start. If nothing is found, passes never trigger.
        if (playerTransform == null)
        {
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            if (playerObj != null)
            {
                playerTransform = playerObj.transform;
            }
            else
            {
                Debug.LogError("No se encontró ningún objeto con la etiqueta 'Player' para asignar a playerTransform.");
            }
        }
    }

    private void Update()
    {
        HandlePassToPlayer();
        StopIfVelocityLow();
    }

    private void HandlePassToPlayer()
    {

        // No se comprueba el estado del jugador; solo la distancia entre el balón y el jugador.
        if (Input.GetKeyDown(KeyCode.Space) &&
            playerTransform != null &&
            Vector2.Distance(transform.position, playerTransform.position) < 1.5f)
        {
            // If Space is pressed again, the move restarts from the current position instead of
            // running two moves at once.
            StopAllCoroutines();
            StartCoroutine(MoveBallToPlayer());
        }



    }

    private IEnumerator MoveBallToPlayer()
    {
        Vector3 startPos = transform.position;
        float duration = 0.5f;
        float elapsed = 0f;

        while (elapsed < duration)
        {
            // Si en algún momento playerTransform se vuelve null, salimos de la corrutina.
            if (playerTransform == null)
            {
                Debug.LogError("playerTransform se perdió durante el pase.");
                yield break;
            }

            Vector3 targetPos = playerTransform.position;
            // elapsed is added after the Lerp, so the first frame uses t=0 and t never reaches 1.
            // The snap below finishes the move.
            transform.position = Vector3.Lerp(startPos, targetPos, elapsed / duration);
            elapsed += Time.deltaTime;
            yield return null;
        }

        transform.position = playerTransform.position;
        // The velocity is zeroed so leftover physics motion does not carry the ball off the
        // player.
        rb.velocity = Vector2.zero;

        // Se invoca ControlBall en el jugador destino.
        PlayerController playerController = playerTransform.GetComponent<PlayerController>();
        if (playerController != null)
        {
            playerController.ControlBall(true);
            GameManager.Instance.EnableControl(playerController.gameObject);
        }
    }

    private void StopIfVelocityLow()
    {
        // Example: with a threshold of 0.1, a speed of 0.08 becomes zero this frame.
        if (rb.velocity.magnitude < stopThreshold)
        {
            rb.velocity = Vector2.zero;
        }
    }
}
