using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the perks the player has been given.
/// </summary>
public class PlayerInventory : MonoBehaviour
{
    public static PlayerInventory Inv;

    public List<Perk> perks = new List<Perk>();

    void Awake()
    {
        Inv = this;
    }

    public void AddPerk(Perk perk)
    {
        perks.Add(perk);
    }
}
