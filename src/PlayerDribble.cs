using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PlayerController))]
public class PlayerDribble : MonoBehaviour
{
    public KeyCode dribbleKey = KeyCode.E;
    public float dribbleRange = 2f;
    public float dribbleDuration = 3f;      // cuánto tiempo quedan inmóviles
    [Range(0f, 1f)]
    public float dribbleFailureChance = 0.1f; // probabilidad de fallar
    [Header("Dribble Settings")]
    public Animator playerAnimator;

    private bool isDribbling = false;
    private bool attemptedDribble = false;

    void Update()
    {
        // 1) Si no controlo el balón o ya estoy iniciando un regate → salimos.
        PlayerController pc = GetComponent<PlayerController>();
        if (pc == null || !pc.IsControllingBall() || isDribbling)
            return;

        // 2) Detectar pulsación de la tecla para iniciar regate
        if (Input.GetKeyDown(dribbleKey))
        {
            StartCoroutine(DoDribble());
        }
    }

    public bool IsDribbling
    {
        get { return isDribbling; }
    }

    IEnumerator DoDribble()
    {
        isDribbling = true;
        attemptedDribble = true;

        // Si la probabilidad de fallar se cumple
        if (Random.value < dribbleFailureChance)
        {
            Debug.Log("¡Fallaste el regate!");
            // Detenemos el regate sin dar control correcto:
            isDribbling = false;
            yield break; // Sale de la coroutine sin inmovilizar a nadie
        }

        // Animación de regate (opcional)
        if (playerAnimator != null)
            playerAnimator.Play("DribbleAnimation");

        // 3) Localizar todos los OpponentAI en el rango
        GameObject[] opponents = GameObject.FindGameObjectsWithTag("Opponent");

        int immobilizedCount = 0;
        foreach (GameObject opp in opponents)
        {
            float dist = Vector2.Distance(transform.position, opp.transform.position);
            if (dist <= dribbleRange)
            {
                // Inmovilizamos al AI
                OpponentAI aiScript = opp.GetComponent<OpponentAI>();
                if (aiScript != null)
                {
                    aiScript.Immobilize(dribbleDuration);
                    immobilizedCount++;
                }
            }
        }

        Debug.Log($"Regate exitoso. Inmovilizados: {immobilizedCount}");

        // 4) Esperamos 'dribbleDuration' segundos antes de terminar el regate
        yield return new WaitForSeconds(dribbleDuration);

        // 5) Terminar regate
        isDribbling = false;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, dribbleRange);
    }
}
