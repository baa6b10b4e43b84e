using System;

/// <summary>
/// A perk that a pickup can give and the inventory keeps.
/// </summary>
[Serializable]
public class Perk
{
    public string perkName;
}
