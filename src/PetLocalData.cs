/*
 * Holds per-pet static data read from Lua: prefab, rarity and display text. PetSkillData records
 * the level at which a pet skill becomes available.
 */
using System;

public class PetLocalData
{
  public int petID { get; private set; }
  public string prefab { get; private set; }
  public PetRarity rarity { get; private set; }
  public string name { get; private set; }
  public string description { get; private set; }
  public string icon { get; private set; }

  public void From(LuaInterface.LuaTable lt)
  {
    this.petID = lt.GetInt("petID");
    this.prefab = lt.GetString("prefab");
    // Enum.Parse throws if the string is not a PetRarity member name, which aborts loading of this
    // entry.
    this.rarity = (PetRarity)System.Enum.Parse(typeof(PetRarity), lt.GetString("rarity"));
    this.name = lt.GetString("name");
    this.description = lt.GetString("description");
    this.icon = lt.GetString("icon");
  }
}

public class PetBasicData
{

}

public class PetEvolutionData
{
}

public class PetSkillData
{
  public int petID { get; private set; }
  public int skillID { get; private set; }
  public int requiredLevel { get; private set; }

  public void From(LuaInterface.LuaTable lt)
  {
    this.petID = lt.GetInt("petID");
    this.skillID = lt.GetInt("skillID");
    this.requiredLevel = lt.GetInt("requiredLevel");
  }
}
