/*
 * Editor-created asset describing a special move: its type, the power added to the player's stat,
 * its cooldown, the affinity used for the multiplier lookup, and how it is shown.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewSuperTechnique", menuName = "Game/Super Technique")]
public class SuperTechnique : ScriptableObject
{
    [Header("Identificación y Tipo")]
    public string techniqueName;
    public TechniqueType techniqueType;

    [Header("Potencia y Cooldown")]
    public float techniquePower;
    public float cooldownTime;

    [Header("Afinidad")]
    public Affinity techniqueAffinity;

    [Header("Animación Global (opcional)")]
    [Tooltip("Nombre del trigger para el Animator global en caso de no usar video personalizado.")]
    public string animationTrigger;

    [Header("Visualización en Botón")]
    [Tooltip("Sprite que se usará para mostrar esta supertécnica en el menú de selección.")]
    public Sprite buttonSprite;
}

// Tipos de supertécnica
public enum TechniqueType
{
    /// <summary>
    /// This is the only member, so every technique has the shot type.
    /// </summary>
    Shot
}
