/*
 * Turns player stats and a chosen technique into duel numbers. The stat picked by the action type
 * is added to the technique's power and scaled by the affinity table. A shot succeeds only when
 * that value strictly beats the defender's raw defense.
 */
using UnityEngine;

public static class MatchUtils
{
    public static float CalculateEffectiveValue(PlayerData player, SuperTechnique technique, ActionType action)
    {
        float baseStat = 0f;
        
        switch (action)
        {
            case ActionType.Shot: 
                baseStat = player.shot; 
                break;
            case ActionType.Dribble: 
                baseStat = player.dribble; 
                break;
            case ActionType.Defense: 
                baseStat = player.defense; 
                break;
            case ActionType.Save: 
                baseStat = player.goalkeeping; 
                break;
        }

        float affinityMultiplier = AffinityStats.GetAffinityMultiplier(player.affinity, technique.techniqueAffinity);
        
        // Example: a player with shot 50 and affinity Agua uses a Fuego technique of power 30,
        // giving (50 + 30) × 1.2 = 96.
        float finalValue = (baseStat + technique.techniquePower) * affinityMultiplier;
        
        return finalValue;
    }

    public static bool ResolveShot(PlayerData attacker, SuperTechnique technique, PlayerData defender)
    {
        float effectiveShot = CalculateEffectiveValue(attacker, technique, ActionType.Shot);
        float effectiveDefense = defender.defense; // Por simplicidad, usamos la defensa directa
        // A tie, such as 30 against a defense of 30, counts as a failed shot.
        return effectiveShot > effectiveDefense;
    }

    public static float CalcularEfectividad(PlayerData atacante, PlayerData defensor)
    {
        return atacante.shot - defensor.defense;
    }
}

// Acción del duelo: decide qué estadística del jugador se usa
public enum ActionType
{
    Shot,
    Dribble,
    Defense,
    Save
}
