/*
 * On a key press, tries to take the ball from the closest opponent holding it within tackleRange.
 * After a cooldown check, it either fails at random or gives the ball to this player and
 * immobilizes the opponent. TryTackle relies on the references that Start caches.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerController))]
public class PlayerTackle : MonoBehaviour
{
    [Header("Configuración de Tacleo")]
    public KeyCode tackleKey = KeyCode.Q;
    [SerializeField] private float tackleRange = 0.5f; // Rango reducido
    public float duelImmobilityDuration = 2f;
    
    [Header("Estadísticas de duelo")]
    public float duelRandomFactor = 0.5f; // Mayor factor de aleatoriedad
    [Range(0f, 1f)]
    public float tackleFailureChance = 0.1f;

    [Header("Cooldown de Tacleo")]
    [SerializeField] private float tackleCooldown = 1.5f;
    /// <summary>
    /// Negative infinity lets the first tackle pass the cooldown check.
    /// </summary>
    private float lastTackleTime = Mathf.NegativeInfinity;
    
    private Ball ball;
    private PlayerController pc;
    private Animator animator;

    void Start()
    {
        ball = Ball.Instance;
        pc = GetComponent<PlayerController>();
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        if (Input.GetKeyDown(tackleKey))
        {
            TryTackle();
        }
    }

    public void TryTackle()
    {
        if (Time.time - lastTackleTime < tackleCooldown)
            return;
        
        // The cooldown restarts even when no target is found or the tackle fails, so any press
        // within tackleCooldown of the last one is ignored.
        lastTackleTime = Time.time;

        OpponentAI target = FindNearestOpponentAIWithBall();
        if (target == null)
        {
            return;
        }

        if (Random.value < tackleFailureChance)
        {
            animator.SetTrigger("TackleFail");
            return;
        }

        Ball.Instance.ControlBall(transform);
        pc.ControlBall(true);
        ball.transform.position = transform.position + pc.ballControlOffset;

        target.Immobilize(duelImmobilityDuration);
        animator.SetTrigger("TackleSuccess");
    }

    private OpponentAI FindNearestOpponentAIWithBall()
    {
        OpponentAI found = null;
        // Starting the minimum at tackleRange rejects farther opponents and keeps the nearest.
        // With 0.5, an opponent at 0.3 replaces one at 0.45.
        float minDist = tackleRange;

        foreach (OpponentAI oppAI in OpponentAI.allOpponents)
        {
            if (ball.IsControlled() && ball.lastPlayer == oppAI.transform)
            {
                float dist = Vector2.Distance(transform.position, oppAI.transform.position);
                if (dist <= minDist)
                {
                    minDist = dist;
                    found = oppAI;
                }
            }
        }
        return found;
    }
}
