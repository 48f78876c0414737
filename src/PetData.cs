/// <summary>
/// Holds a pet's runtime stats read from a Lua table, plus its static PetLocalData looked up by
/// petID. PetDataManager must be loaded before From runs, or local stays null and an error is
/// logged. SetInvalid clears only the ID and the local data.
/// </summary>
public class PetData
{
  public PetLocalData local { get; private set; }

  public int petID { get; private set; }
  public EncryptedInt level { get; private set; }
  public EncryptedFloat maxHP { get; private set; }
  public EncryptedFloat attack { get; private set; }
  public EncryptedFloat defence { get; private set; }
  public EncryptedFloat toughness { get; private set; }
  
  public void SetInvalid()
  {
    this.petID = 0;
    this.local = null;
  }
  
  public void From(LuaInterface.LuaTable lt)
  {
    this.petID = lt.GetInt("petID");
    this.level = lt.GetInt("level");
    this.maxHP = lt.GetFloat("maxHP");
    this.attack = lt.GetFloat("attack");
    this.defence = lt.GetFloat("defence");
    this.toughness = lt.GetFloat("toughness");

    this.local = PetDataManager.GetPetLocalData(this.petID);

    if (this.local == null)
    {
      DebugEx.LogErrorFormatted("Cannot find pet local data with pet ID [{0}]", this.petID);
    }
  }
}
