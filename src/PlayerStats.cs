using UnityEngine;

/// <summary>
/// The player's battle numbers, on the object tagged "PlayerStat", and the player's side of a
/// battle starting.
/// </summary>
public class PlayerStats : MonoBehaviour
{
    public int damage = 10;
    public float spawnSpeed = 1f;

    /// <summary>
    /// Map movement goes off and battle movement on, so a touch now moves the player.
    /// </summary>
    public void BeginBattle()
    {
        GameObject player = GameObject.FindWithTag("Player");
        player.GetComponent<PlayerGridSystem>().enabled = false;
        player.GetComponent<CombatMovement>().enabled = true;
    }
}
