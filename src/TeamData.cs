/*
 * Editor-created asset naming a team and listing its player assets.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewTeamData", menuName = "Game/Team Data")]
public class TeamData : ScriptableObject
{
    public string teamName;
    public PlayerData[] players;
}
