/*
 * Editor-created asset holding one player's identity, role, affinity and stats, plus the
 * techniques available to them, each paired with its own video clip.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewPlayerData", menuName = "Game/Player Data")]
public class PlayerData : ScriptableObject
{
    [Header("Identificación")]
    public string playerName;
    public Sprite portrait;

    [Header("Rol")]
    public PlayerRole playerRole;

    [Header("Afinidad")]
    public Affinity affinity;
    public float goalkeeping;

    [Header("SuperTécnicas")]
    [Tooltip("Asigna aquí las supertécnicas junto con su video personalizado para este jugador.")]
    public PlayerSuperTechnique[] superTechniques;

    [Header("Prefab del jugador")]
    public GameObject playerPrefab;

    // Método para verificar si el jugador tiene alguna técnica de tipo Shot
    public bool HasShotSuperTechnique()
    {
        // Stops at the first Shot-type technique and skips entries whose technique is unset.
        foreach (var pst in superTechniques)
        {
            if (pst.superTechnique != null && pst.superTechnique.techniqueType == TechniqueType.Shot)
                return true;
        }
        return false;
    }


    /// <summary>
    /// These defaults apply to newly created assets; goalkeeping, declared above, has no default
    /// and starts at 0.
    /// </summary>
    [Header("Estadísticas Principales")]
    public float speed = 5f;
    public float shot = 50f;     
    public float dribble = 40f;
    public float defense = 30f;

    [Header("Estadísticas Secundarias")]
    public float stamina = 70f;
    public float anticipation = 70f;
    public float passing = 60f;

    
}

// Posición del jugador en el equipo
public enum PlayerRole
{
    Portero,
    Defensa,
    Mediocentro,
    Delantero
}
