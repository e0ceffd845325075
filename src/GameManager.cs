/*
 * Singleton that chooses which GameObject in players the user controls and applies team-wide
 * freeze, reset and resume states. At Start it gives control to the player nearest the ball, then
 * ResumePlayers unfreezes everyone. While the controlled player is not within 0.5 units of the
 * ball, Tab toggles between the closest and second-closest player. EnableControl turns the chosen
 * player's PlayerController on and its PlayerAI off, and the reverse for every teammate. The
 * freeze, reset and restore methods fan calls out to each player's PlayerController and each
 * opponent's OpponentAI.
 */
using UnityEngine;
using System.Linq;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }
    [Header("Jugadores y balón")]
    public GameObject[] players;
    public GameObject[] opponents;
    public GameObject ball;

    [Header("Marcador")]
    private int scoreTeamA = 0;
    private int scoreTeamB = 0;

    private GameObject currentControlledPlayer;
    /// <summary>
    /// Records whether the current choice is the second-ranked player, so the next Tab goes back to
    /// the closest.
    /// </summary>
    private bool switchedToSecondClosest = false;

    public bool IsGameFrozen { get; private set; } = false;

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);
    }

    private void Start()
    {
        if (players.Length > 0)
        {
            AssignClosestPlayerToBall();
        }
        ResumePlayers();
    }

    private void Update()
    {
        // HasBall returns false for a null player, so Tab still works before anyone has been
        // assigned.
        if (!HasBall(currentControlledPlayer) && Input.GetKeyDown(KeyCode.Tab))
        {
            SwitchBetweenClosestPlayers();
        }
    }

    private void AssignClosestPlayerToBall()
    {
        if (players.Length == 0 || ball == null) return;

        // OrderBy sorts by ascending distance and is stable, so players at equal distance keep
        // their Inspector order.
        GameObject[] sortedPlayers = players.OrderBy(p => 
            Vector2.Distance(p.transform.position, ball.transform.position)).ToArray();

        if (sortedPlayers.Length > 0)
        {
            currentControlledPlayer = sortedPlayers[0];
            switchedToSecondClosest = false;
            EnableControl(currentControlledPlayer);
        }
    }

    private void SwitchBetweenClosestPlayers()
    {
        if (players.Length < 2) return;

        GameObject[] sortedPlayers = players.OrderBy(p => 
            Vector2.Distance(p.transform.position, ball.transform.position)).ToArray();

        // With sorted [A, B] and A controlled, Tab picks B and sets the flag. The next Tab finds B
        // is not sorted[0], so it returns to A and clears the flag. The final branch runs only
        // when B has become the closest after being picked as second.
        if (currentControlledPlayer != sortedPlayers[0])
        {
            currentControlledPlayer = sortedPlayers[0];
            switchedToSecondClosest = false;
        }
        else if (!switchedToSecondClosest)
        {
            currentControlledPlayer = sortedPlayers[1];
            switchedToSecondClosest = true;
        }
        else
        {
            currentControlledPlayer = sortedPlayers[0];
            switchedToSecondClosest = false;
        }

        EnableControl(currentControlledPlayer);
    }

    private bool HasBall(GameObject player)
    {
        // Distance is taken in 2D, so z is ignored; 0.5 units counts as having the ball.
        return player != null && Vector2.Distance(player.transform.position, ball.transform.position) < 0.5f;
    }

    public void EnableControl(GameObject player)
    {
        foreach (GameObject p in players)
        {
            bool isControlled = p == player;
            PlayerController pc = p.GetComponent<PlayerController>();
            if (pc != null)
            {
                pc.SetControlActive(isControlled);
                // Disabling the component as well stops its Update on every teammate, not just its
                // control flag.
                pc.enabled = isControlled;
            }

            PlayerAI ai = p.GetComponent<PlayerAI>();
            if (ai != null)
                ai.enabled = !isControlled;
        }
        
        // Stores the choice here so outside callers of EnableControl also update the tracked
        // player.
        currentControlledPlayer = player;
    }

    public void FreezeAllPlayers()
    {
        IsGameFrozen = true;

        foreach (GameObject player in players)
        {
            PlayerController pc = player.GetComponent<PlayerController>();
            if (pc != null)
                pc.FreezePlayer();
        }

        foreach (GameObject opponent in opponents)
        {
            OpponentAI ai = opponent.GetComponent<OpponentAI>();
            if (ai != null)
            {
                ai.Immobilize(2f); // Inmoviliza por 2 segundos
                ai.enabled = false; // Desactiva el script para evitar el reinicio automático
            }
        }

        Debug.Log("Todos los jugadores y la IA han sido detenidos temporalmente.");
    }

    public void ResetAllPlayers()
    {
        foreach (GameObject player in players)
        {
            PlayerController pc = player.GetComponent<PlayerController>();
            if (pc != null)
                pc.ResetPosition();
        }

        foreach (GameObject opponent in opponents)
        {
            OpponentAI ai = opponent.GetComponent<OpponentAI>();
            if (ai != null)
            {
                ai.ResetPosition();
                ai.enabled = true; // Reactiva el script después de reiniciar la posición
            }
        }

        if (ball != null)
        {
            // The ball goes to the world origin and its Rigidbody2D velocity is cleared so it does
            // not keep moving after the reset.
            ball.transform.position = Vector3.zero;
            ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }

        Debug.Log("Todos los jugadores y el balón han sido reiniciados a sus posiciones iniciales.");
    }

    public void RestorePlayerControl()
    {
        foreach (GameObject player in players)
        {
            PlayerController pc = player.GetComponent<PlayerController>();
            if (pc != null)
                pc.EnableControl(true);
        }

        foreach (GameObject opponent in opponents)
        {
            OpponentAI ai = opponent.GetComponent<OpponentAI>();
            if (ai != null)
                ai.RestoreControl();
        }
    }

    /// <summary>
    /// Unlike FreezeAllPlayers, opponents are only disabled, not immobilized, and IsGameFrozen is
    /// left unchanged.
    /// </summary>
    public void FreezePlayers()
    {
        Debug.Log("Congelando jugadores...");
        
        foreach (GameObject player in players)
        {
            PlayerController playerController = player.GetComponent<PlayerController>();
            if (playerController != null)
                playerController.FreezePlayer();
        }

        foreach (GameObject opponent in opponents)
        {
            OpponentAI ai = opponent.GetComponent<OpponentAI>();
            if (ai != null)
                ai.enabled = false;
        }
    }
    /// <summary>
    /// Undoes either freeze: each player gets control back and is unfrozen, each opponent is
    /// restored, and only then is IsGameFrozen cleared.
    /// </summary>
    public void ResumePlayers()
    {
        Debug.Log("Reanudando el control de los jugadores...");
        foreach (GameObject player in players)
        {
            PlayerController playerController = player.GetComponent<PlayerController>();
            if (playerController != null)
            {
                playerController.EnableControl(true);
                playerController.UnfreezePlayer();
            }
        }

        foreach (GameObject opponent in opponents)
        {
            OpponentAI ai = opponent.GetComponent<OpponentAI>();
            if (ai != null)
                ai.RestoreControl();
        }

        IsGameFrozen = false;
    }
    public GameObject CurrentControlledPlayer
    {
        get { return currentControlledPlayer; }
    }

    public void ReactivateAllOpponents()
    {
        // Nothing from opponents is passed, so which opponents are reactivated is decided inside
        // OpponentAI.
        OpponentAI.ReactivateAllOpponents();
    }
}
