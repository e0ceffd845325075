/*
 * Looks up how strongly one elemental affinity acts on another and returns the multiplier from a
 * fixed table keyed by an ordered (attacker, defender) pair. Every listed pair maps to either 1.2
 * or 0.8. The table is not symmetric: Agua against Fuego gives 1.2, while Fuego against Agua gives
 * 0.8. Pairs that are not listed, including an affinity against itself, fall through to a neutral
 * 1.
 */
using System.Collections.Generic;

public static class AffinityStats
{
    // Diccionario: (Afinidad del atacante, Afinidad del defensor) -> Multiplicador
    private static readonly Dictionary<(Affinity, Affinity), float> AffinityMultipliers = new Dictionary<(Affinity, Affinity), float>()
    {
        // Agua
        {(Affinity.Agua, Affinity.Fuego), 1.2f},
        {(Affinity.Agua, Affinity.Hielo), 1.2f},
        {(Affinity.Agua, Affinity.Aire), 0.8f},
        {(Affinity.Agua, Affinity.Planta), 0.8f},
        {(Affinity.Agua, Affinity.Tierra), 1.2f},

        // Fuego
        {(Affinity.Fuego, Affinity.Agua), 0.8f},
        {(Affinity.Fuego, Affinity.Hielo), 1.2f},
        {(Affinity.Fuego, Affinity.Planta), 1.2f},
        {(Affinity.Fuego, Affinity.Eléctrico), 0.8f},
        {(Affinity.Fuego, Affinity.Tierra), 1.2f},

        // Hielo
        {(Affinity.Hielo, Affinity.Agua), 0.8f},
        {(Affinity.Hielo, Affinity.Fuego), 0.8f},
        {(Affinity.Hielo, Affinity.Aire), 1.2f},
        {(Affinity.Hielo, Affinity.Planta), 1.2f},
        {(Affinity.Hielo, Affinity.Eléctrico), 1.2f},
        {(Affinity.Hielo, Affinity.Tierra), 0.8f},

        // Aire
        {(Affinity.Aire, Affinity.Agua), 1.2f},
        {(Affinity.Aire, Affinity.Hielo), 0.8f},
        {(Affinity.Aire, Affinity.Planta), 1.2f},
        {(Affinity.Aire, Affinity.Eléctrico), 1.2f},
        {(Affinity.Aire, Affinity.Tierra), 0.8f},

        // Planta
        {(Affinity.Planta, Affinity.Agua), 1.2f},
        {(Affinity.Planta, Affinity.Fuego), 0.8f},
        {(Affinity.Planta, Affinity.Hielo), 0.8f},
        {(Affinity.Planta, Affinity.Aire), 0.8f},
        {(Affinity.Planta, Affinity.Eléctrico), 1.2f},
        {(Affinity.Planta, Affinity.Tierra), 1.2f},

        // Eléctrico
        {(Affinity.Eléctrico, Affinity.Fuego), 1.2f},
        {(Affinity.Eléctrico, Affinity.Hielo), 0.8f},
        {(Affinity.Eléctrico, Affinity.Aire), 0.8f},
        {(Affinity.Eléctrico, Affinity.Planta), 0.8f},
        {(Affinity.Eléctrico, Affinity.Tierra), 1.2f},

        // Tierra
        {(Affinity.Tierra, Affinity.Agua), 0.8f},
        {(Affinity.Tierra, Affinity.Fuego), 0.8f},
        {(Affinity.Tierra, Affinity.Hielo), 1.2f},
        {(Affinity.Tierra, Affinity.Aire), 1.2f},
        {(Affinity.Tierra, Affinity.Planta), 0.8f},
        {(Affinity.Tierra, Affinity.Eléctrico), 0.8f}
    };

    /// <summary>
    /// Order matters here: the first argument picks the attacking side of the key and the second
    /// the defending side, so swapping them can turn 1.2 into 0.8.
    /// </summary>
    public static float GetAffinityMultiplier(Affinity attacker, Affinity defender)
    {
        if (AffinityMultipliers.TryGetValue((attacker, defender), out float multiplier))
        {
            return multiplier;
        }
        // Neutral fallback for unlisted pairs such as (Agua, Agua), (Agua, Eléctrico) or (Fuego,
        // Aire), so callers never have to handle a missing key.
        return 1f;
    }
}

// Afinidades elementales de jugadores y supertécnicas
public enum Affinity
{
    /// <summary>
    /// These values are combined into the tuple keys above; a newly added member gets the neutral 1
    /// against everything until pairs for it are added to the table.
    /// </summary>
    Agua,
    Fuego,
    Hielo,
    Aire,
    Planta,
    Eléctrico,
    Tierra
}
