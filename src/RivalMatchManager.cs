using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RivalMatchManager : MonoBehaviour
{
    [Header("Equipos")]
    public TeamData rivalTeam;

    [Header("Prefabs")]
    public GameObject defaultOpponentPrefab;
    public GameObject porteroPrefab;

    [Header("Formación")]
    public float porteroY = 33f;
    public float porteroMinX = -1f;
    public float porteroMaxX = 1f;
    public float defenseY = 26f;
    public float defenseMinX = -10f;
    public float defenseMaxX = 10f;
    public float mediocentroY = 15f;
    public float mediocentroMinX = -10f;
    public float mediocentroMaxX = 10f;
    public float forwardY = 7f;
    public float forwardMinX = -5f;
    public float forwardMaxX = 5f;

    [Header("Referencias Automáticas")]
    public Transform porteriaVisitante; // Se buscará "Porteria Visitante" si no está asignado.
    public GameObject ball;             // Se buscará "ball" si no está asignado.

    public List<GameObject> opponentPlayers = new List<GameObject>();
    private GameObject teamContainer;

    private void Start()
    {
        if (rivalTeam == null)
        {
            Debug.LogError("No se ha asignado el TeamData.");
            // Nothing is spawned and teamContainer stays null.
            return;
        }

        teamContainer = new GameObject(rivalTeam.teamName + "_Team");

        // Asigna la portería por nombre si no está asignada en el Inspector
        if (porteriaVisitante == null)
        {
            GameObject goal = GameObject.Find("Porteria Visitante");
            if (goal != null)
            {
                porteriaVisitante = goal.transform;
            }
            else
            {
                Debug.LogError("No se encontró 'Porteria Visitante'.");
            }
        }

        // Asigna el balón por nombre si no está asignado en el Inspector
        if (ball == null)
        {
            ball = GameObject.Find("ball");
            if (ball == null)
            {
                Debug.LogError("No se encontró el GameObject 'ball'.");
            }
        }

        // Tomar los 11 primeros jugadores del equipo rival
        List<PlayerData> jugadores = rivalTeam.players.Take(11).ToList();

        // Extraer el portero
        PlayerData portero = jugadores.FirstOrDefault(p => p.playerRole == PlayerRole.Portero);
        if (portero != null)
        {
            // A single position is the midpoint. With -1 and 1, the keeper spawns at x 0, y 33.
            Vector3 positionPortero = ComputePositions(1, porteroMinX, porteroMaxX, porteroY)[0];
            InstantiatePortero(portero, positionPortero);
            jugadores.Remove(portero);
        }
        else
        {
            Debug.LogWarning("No se encontró portero en los 11 primeros jugadores.");
        }

        // Extraer jugadores de campo
        List<PlayerData> defensas = jugadores.Where(p => p.playerRole == PlayerRole.Defensa).ToList();
        List<PlayerData> mediocampistas = jugadores.Where(p => p.playerRole == PlayerRole.Mediocentro).ToList();
        List<PlayerData> delanteros = jugadores.Where(p => p.playerRole == PlayerRole.Delantero).ToList();

        // Instanciar jugadores de campo
        InstanciarPorRol(defensas, defenseMinX, defenseMaxX, defenseY);
        InstanciarPorRol(mediocampistas, mediocentroMinX, mediocentroMaxX, mediocentroY);
        InstanciarPorRol(delanteros, forwardMinX, forwardMaxX, forwardY);

        // Asignar la lista de jugadores rivales al GameManager si es necesario.
        if (GameManager.Instance != null)
        {
            // Runs after every spawn so the array holds all players. ToArray copies the list, so
            // later additions to opponentPlayers are not reflected.
            GameManager.Instance.opponents = opponentPlayers.ToArray();
        }
    }

    // Instancia jugadores de campo, repartiéndolos a lo largo de la línea.
    private void InstanciarPorRol(List<PlayerData> lista, float minX, float maxX, float y)
    {
        // La coordenada Z siempre se calcula a 0.
        Vector3[] positions = ComputePositions(lista.Count, minX, maxX, y);
        for (int i = 0; i < lista.Count; i++)
        {
            InstantiateOpponent(lista[i], positions[i]);
        }
    }

    // Calcula posiciones repartidas equitativamente entre minX y maxX y con Z = 0.
    private Vector3[] ComputePositions(int count, float minX, float maxX, float y, float z = 0f)
    {
        // A count of 0 returns an empty array, so a role with no players spawns nothing.
        Vector3[] positions = new Vector3[count];
        if (count == 1)
        {
            positions[0] = new Vector3((minX + maxX) / 2f, y, z);
        }
        else if (count > 1)
        {
            // Endpoints are included. Four defenders between -10 and 10 land at -10, -3.33, 3.33
            // and 10.
            float step = (maxX - minX) / (count - 1);
            for (int i = 0; i < count; i++)
            {
                positions[i] = new Vector3(minX + step * i, y, z);
            }
        }
        return positions;
    }

    private void InstantiatePortero(PlayerData pData, Vector3 spawnPos)
    {
        // Prioriza el porteroPrefab si existe, y luego el playerPrefab, sino el default.
        GameObject prefab = porteroPrefab != null ? porteroPrefab :
                            (pData.playerPrefab != null ? pData.playerPrefab : defaultOpponentPrefab);

        // On this path the goalkeeper is skipped and never added to opponentPlayers.
        if (prefab == null)
        {
            Debug.LogError("No hay prefab válido para el portero.");
            return;
        }
        GameObject go = Instantiate(prefab, spawnPos, Quaternion.identity, teamContainer.transform);
        SetupJugador(go, pData);
    }

    private void InstantiateOpponent(PlayerData pData, Vector3 spawnPos)
    {
        // Prioriza el playerPrefab de cada jugador, sino el default.
        GameObject prefab = pData.playerPrefab != null ? pData.playerPrefab : defaultOpponentPrefab;
        if (prefab == null)
        {
            Debug.LogError("No hay prefab válido para " + pData.playerName);
            return;
        }
        GameObject go = Instantiate(prefab, spawnPos, Quaternion.identity, teamContainer.transform);
        SetupJugador(go, pData);
    }

    private void SetupJugador(GameObject jugadorGO, PlayerData pData)
    {
        // Configurar Rigidbody2D
        Rigidbody2D rb = jugadorGO.GetComponent<Rigidbody2D>();
        if (rb == null)
        {
            rb = jugadorGO.AddComponent<Rigidbody2D>();
        }
        // Zero gravity keeps players from falling under 2D gravity. Frozen rotation stops
        // collisions from spinning them.
        rb.gravityScale = 0;
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;

        // Configurar IA, añadiéndola si el prefab no la tiene
        OpponentAI ai = jugadorGO.GetComponent<OpponentAI>();
        if (ai == null)
        {
            // The goalkeeper also goes through here, so it receives an OpponentAI too.
            ai = jugadorGO.AddComponent<OpponentAI>();
        }
        ai.playerData = pData;
        // Can be null if 'Porteria Visitante' was neither assigned nor found.
        ai.goal = porteriaVisitante;

        // Actualizar retrato si existe
        SpriteRenderer sr = jugadorGO.GetComponentInChildren<SpriteRenderer>();
        if (sr != null && pData.portrait != null)
        {
            sr.sprite = pData.portrait;
        }

        jugadorGO.name = pData.playerName;
        // Unity throws if the "Opponent" tag is not defined in the project's tags.
        jugadorGO.tag = "Opponent";

        opponentPlayers.Add(jugadorGO);
    }
}
