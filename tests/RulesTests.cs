/*
 * Checks the match rules without a scene: affinity multipliers, the value of a technique in a
 * duel, shot outcomes and whether a player has a shooting technique. Techniques are built in
 * memory with a helper.
 */
using UnityEngine;
using Xunit;

public class RulesTests
{
    /// <summary>
    /// Builds a technique in memory with no asset, setting only its type, power and affinity.
    /// </summary>
    static SuperTechnique Technique(TechniqueType type, float power, Affinity affinity)
    {
        var technique = ScriptableObject.CreateInstance<SuperTechnique>();
        technique.techniqueType = type;
        technique.techniquePower = power;
        technique.techniqueAffinity = affinity;
        return technique;
    }

    [Fact]
    public void AffinityMultipliersGoBothWaysAndAreNeutralOtherwise()
    {
        // Agua against Fuego gives 1.2 and the reverse gives 0.8; a matching pair or an unrelated
        // pair stays at 1.
        Assert.Equal(1.2f, AffinityStats.GetAffinityMultiplier(Affinity.Agua, Affinity.Fuego));
        Assert.Equal(0.8f, AffinityStats.GetAffinityMultiplier(Affinity.Fuego, Affinity.Agua));
        Assert.Equal(1f, AffinityStats.GetAffinityMultiplier(Affinity.Agua, Affinity.Agua));
        Assert.Equal(1f, AffinityStats.GetAffinityMultiplier(Affinity.Agua, Affinity.Eléctrico));
    }

    [Fact]
    public void ADuelAddsTheTechniqueToTheActionsStatTimesTheAffinity()
    {
        var attacker = ScriptableObject.CreateInstance<PlayerData>();
        attacker.affinity = Affinity.Fuego;
        attacker.goalkeeping = 40f;
        SuperTechnique water = Technique(TechniqueType.Shot, 30f, Affinity.Agua);
        var defender = ScriptableObject.CreateInstance<PlayerData>();

        // Precision 3 compares to three decimals, which absorbs float rounding in the products.
        // With goalkeeping 40 and power 30, the expected 56 for a save equals (40 + 30) × 0.8, the
        // Fuego-against-Agua multiplier.
        Assert.Equal(64f, MatchUtils.CalculateEffectiveValue(attacker, water, ActionType.Shot), 3);
        Assert.Equal(56f, MatchUtils.CalculateEffectiveValue(attacker, water, ActionType.Save), 3);
        // Defense just below and just above the shot's 64 makes the outcome flip between 63 and
        // 65.
        defender.defense = 63f;
        Assert.True(MatchUtils.ResolveShot(attacker, water, defender));
        defender.defense = 65f;
        Assert.False(MatchUtils.ResolveShot(attacker, water, defender));
        Assert.Equal(-15f, MatchUtils.CalcularEfectividad(attacker, defender));
    }

    [Fact]
    public void OnlyAShotTechniqueCountsAsShotSuperTechnique()
    {
        var player = ScriptableObject.CreateInstance<PlayerData>();
        // An entry with no technique set must not count as a shot technique.
        player.superTechniques = new[] { new PlayerSuperTechnique() };
        Assert.False(player.HasShotSuperTechnique());

        // The empty first entry must not stop the search from reaching the shot technique in the
        // second.
        player.superTechniques = new[] { new PlayerSuperTechnique(), new PlayerSuperTechnique { superTechnique = Technique(TechniqueType.Shot, 10f, Affinity.Aire) } };
        Assert.True(player.HasShotSuperTechnique());
    }
}
