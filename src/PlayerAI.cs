/*
 * Each physics step moves this player toward the spot FormationManager gives for its role, at
 * playerData.speed. The player defends unless the controlled ball's last player is tagged Player.
 * It does nothing while the game is frozen or the player is frozen or immobilized. GetRole maps
 * PlayerRole onto OpponentRole so the same formation lookup can be used.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerController))]
public class PlayerAI : MonoBehaviour
{
    private PlayerController pc;
    private Rigidbody2D rb;
    private FormationManager formation;

    void Start()
    {
        pc = GetComponent<PlayerController>();
        rb = GetComponent<Rigidbody2D>();
        formation = FindObjectOfType<FormationManager>();
        if (formation == null)
        {
            Debug.LogError("No se encontró FormationManager en la escena.");
        }
    }

    void FixedUpdate()
    {
        // Quieto mientras el juego está congelado tras un gol o él está congelado o inmovilizado
        if (formation == null || GameManager.Instance.IsGameFrozen || pc.IsFrozenOrImmobilized)
            return;

        // Se defiende salvo que el balón lo lleve un jugador local
        Ball ball = Ball.Instance;
        bool isDefending = !(ball.IsControlled() && ball.lastPlayer.CompareTag("Player"));

        Vector2 target = formation.GetTargetPosition(GetRole(), isDefending);
        // MoveTowards caps the step at speed × fixedDeltaTime and lands exactly on the target
        // instead of overshooting it.
        rb.MovePosition(Vector2.MoveTowards(transform.position, target, pc.playerData.speed * Time.fixedDeltaTime));
    }

    private OpponentRole GetRole()
    {
        switch (pc.playerData.playerRole)
        {
            case PlayerRole.Defensa:
                return OpponentRole.Defender;
            case PlayerRole.Mediocentro:
                return OpponentRole.Midfielder;
            // Portero and any other role fall through to Forward.
            default:
                return OpponentRole.Forward;
        }
    }
}
