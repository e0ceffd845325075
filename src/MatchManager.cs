/*
 * Builds the local team at match start. It groups the team asset's players by role, spreads each
 * group evenly along its own horizontal row of the pitch, and spawns one object per player under a
 * shared container. Missing goal and ball references are found by object name before spawning, so
 * goalkeepers can be wired to them. Each spawned object is set up for its role, renamed, tagged
 * and collected in localPlayers, which is then handed to the game manager when one exists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MatchManager : MonoBehaviour
{
    [Header("Equipos")]
    public TeamData localTeam;

    [Header("Prefabs de Respaldo")]
    public GameObject defaultGoalkeeperPrefab;
    public GameObject defaultPlayerPrefab;

    [Header("Referencias Automáticas")]
    [Tooltip("Transform del objeto 'Porteria Local'. Si no se asigna, se buscará automáticamente.")]
    public Transform porteriaLocal;

    [Tooltip("GameObject del balón (debe llamarse 'ball'). Si no se asigna, se buscará automáticamente.")]
    public GameObject ball;

    private GameObject teamContainer;

    /// <summary>
    /// Y sets each role's row, and MinX/MaxX set the span its players share; goalkeepers start
    /// lowest at -33 and forwards highest at -7.
    /// </summary>
    [Header("Formación - Zonas de Campo")]
    public float porteroY = -33f;
    public float porteroMinX = -1f;
    public float porteroMaxX = 1f;

    public float defenseY = -26f;
    public float defenseMinX = -10f;
    public float defenseMaxX = 10f;

    public float mediocentroY = -15f;
    public float mediocentroMinX = -10f;
    public float mediocentroMaxX = 10f;

    public float forwardY = -7f;
    public float forwardMinX = -5f;
    public float forwardMaxX = 5f;

    /// <summary>
    /// Filled by InstantiatePlayer in spawn order: goalkeepers, then defenders, midfielders and
    /// forwards. Players whose prefab is missing are left out.
    /// </summary>
    public List<GameObject> localPlayers = new List<GameObject>();

    void Start()
    {
        if (localTeam == null)
        {
            Debug.LogError("No se ha asignado el TeamData en el MatchManager.");
            return;
        }

        // Crear contenedor para el equipo (opcional, para organizar la jerarquía)
        teamContainer = new GameObject(localTeam.teamName + "_Team");

        // Asignar automáticamente Porteria Local si no está asignado
        if (porteriaLocal == null)
        {
            // This is a lookup by exact object name. A renamed scene object leaves porteriaLocal
            // null, and goalkeepers then fall back to a second lookup in InstantiatePlayer.
            GameObject porteriaObj = GameObject.Find("Porteria Local");
            if (porteriaObj != null)
            {
                porteriaLocal = porteriaObj.transform;
            }
            else
            {
                Debug.LogError("No se encontró 'Porteria Local'.");
            }
        }

        // Asignar automáticamente ball si no está asignado
        if (ball == null)
        {
            ball = GameObject.Find("ball");
            if (ball == null)
            {
                Debug.LogError("No se encontró 'ball'.");
            }
        }

        // Separar jugadores por su rol
        List<PlayerData> goalkeepers = localTeam.players.Where(p => p.playerRole == PlayerRole.Portero).ToList();
        List<PlayerData> defenders = localTeam.players.Where(p => p.playerRole == PlayerRole.Defensa).ToList();
        List<PlayerData> midfielders = localTeam.players.Where(p => p.playerRole == PlayerRole.Mediocentro).ToList();
        List<PlayerData> forwards = localTeam.players.Where(p => p.playerRole == PlayerRole.Delantero).ToList();

        // Calcular y instanciar posiciones para cada grupo
        Vector3[] goalkeeperPositions = ComputePositions(goalkeepers.Count, porteroMinX, porteroMaxX, porteroY);
        for (int i = 0; i < goalkeepers.Count; i++)
        {
            InstantiatePlayer(goalkeepers[i], goalkeeperPositions[i]);
        }

        Vector3[] defenderPositions = ComputePositions(defenders.Count, defenseMinX, defenseMaxX, defenseY);
        for (int i = 0; i < defenders.Count; i++)
        {
            InstantiatePlayer(defenders[i], defenderPositions[i]);
        }

        Vector3[] midfielderPositions = ComputePositions(midfielders.Count, mediocentroMinX, mediocentroMaxX, mediocentroY);
        for (int i = 0; i < midfielders.Count; i++)
        {
            InstantiatePlayer(midfielders[i], midfielderPositions[i]);
        }

        Vector3[] forwardPositions = ComputePositions(forwards.Count, forwardMinX, forwardMaxX, forwardY);
        for (int i = 0; i < forwards.Count; i++)
        {
            InstantiatePlayer(forwards[i], forwardPositions[i]);
        }

         // Runs after all four groups have spawned, so the array holds the whole team; without a
         // game manager the list is still kept here.
         if (GameManager.Instance != null)
         {
             GameManager.Instance.players = localPlayers.ToArray();
         }
    }

    /// <summary>
    /// Calcula posiciones equidistantes entre minX y maxX, todas en la coordenada Y dada.
    /// </summary>
    Vector3[] ComputePositions(int count, float minX, float maxX, float y, float z = 0f)
    {
        Vector3[] positions = new Vector3[count];
        // A count of 0 gives an empty array and no loop. A single player is centred, because the
        // spacing formula would divide by zero for one player.
        if (count == 1)
        {
            positions[0] = new Vector3((minX + maxX)/2, y, z);
        }
        else if (count > 1)
        {
            // Spacing covers both ends of the span: 4 defenders over -10..10 get spacing 20/3 and
            // stand at -10, -3.33, 3.33 and 10.
            float spacing = (maxX - minX) / (count - 1);
            for (int i = 0; i < count; i++)
            {
                positions[i] = new Vector3(minX + spacing * i, y, z);
            }
        }
        return positions;
    }

    /// <summary>
    /// Instancia un jugador con su PlayerData y una posición dada.
    /// </summary>
    void InstantiatePlayer(PlayerData pData, Vector3 spawnPos)
    {
        // A per-player prefab wins. Otherwise goalkeepers take the goalkeeper fallback and every
        // other role takes the generic one.
        GameObject prefabToUse = pData.playerPrefab != null ? pData.playerPrefab :
                                 (pData.playerRole == PlayerRole.Portero ? defaultGoalkeeperPrefab : defaultPlayerPrefab);

        if (prefabToUse == null)
        {
            Debug.LogError("Falta asignar un prefab para " + pData.playerName);
            return;
        }

        GameObject instance = Instantiate(prefabToUse, spawnPos, Quaternion.identity, teamContainer.transform);
        
        // A body is added when the prefab lacks one, so the later setup can rely on it; only
        // goalkeepers have gravity switched off here.
        Rigidbody2D rb = instance.GetComponent<Rigidbody2D>();
         if (rb == null)
         {
             rb = instance.AddComponent<Rigidbody2D>();
         }

         if (pData.playerRole == PlayerRole.Portero)
         {
             rb.gravityScale = 0f;
         }

        if (pData.playerRole == PlayerRole.Portero)
        {
            Goalkeeper goalkeeper = instance.GetComponent<Goalkeeper>();
            if (goalkeeper != null)
            {
                // The goalkeeper receives its data plus the goal and ball transforms, while the
                // other roles receive only their data.
                goalkeeper.playerData = pData;
                // Asigna Porteria Local usando la referencia asignada o la búsqueda automática
                goalkeeper.goalPosition = porteriaLocal != null ? porteriaLocal : GameObject.Find("Porteria Local").transform;
                if (ball != null) goalkeeper.ball = ball.transform;
            }
            else
            {
                Debug.LogError("El prefab del portero no tiene el componente Goalkeeper.");
            }
        }
        else
        {
            PlayerController pc = instance.GetComponent<PlayerController>();
            if (pc != null)
            {
                pc.playerData = pData;
            }
            else
            {
                Debug.LogError("El prefab del jugador no tiene el componente PlayerController.");
            }
        }

        // The portrait replaces the first sprite found on the object or its children; when the
        // player has no portrait, the prefab's sprite is kept.
        SpriteRenderer spriteRenderer = instance.GetComponentInChildren<SpriteRenderer>();
        if (spriteRenderer != null && pData.portrait != null)
        {
            spriteRenderer.sprite = pData.portrait;
        }

        instance.name = pData.playerName;
        instance.tag = "Player";
        localPlayers.Add(instance);
    }
}
