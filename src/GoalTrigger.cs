using UnityEngine;

public class GoalTrigger : MonoBehaviour
{
    public bool isVisitorGoal;
    public float resetDelay = 3f;

    private Collider2D col;

    private void Awake()
    {
        col = GetComponent<Collider2D>();
        if (!col.isTrigger)
        {
            Debug.LogWarning("Asegúrate de que el collider esté en modo Trigger.");
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Ball"))
            return;

        if (ScoreManager.Instance.GoalLocked)
            return;

        ScoreManager.Instance.GoalLocked = true;

        // Anunciar gol
        if (isVisitorGoal)
            ScoreManager.Instance.AddVisitorGoal();
        else
            ScoreManager.Instance.AddLocalGoal();

        // Desactivar triggers hasta resetear
        col.enabled = false;

        // Programar reinicio de posiciones y volver a habilitar GoalTrigger
        Invoke(nameof(HandleResetAfterGoal), resetDelay);
    }

    private void HandleResetAfterGoal()
    {
        // 1) Resetea jugadores y pelota
        ScoreManager.Instance.ResetPlayersAfterGoal();

        // 2) Vuelve a habilitar esta detección
        col.enabled = true;
    }
}
