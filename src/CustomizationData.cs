/*
 * Runtime data behind a character's customization. Each ResInfo or WeaponInfo pairs a resource
 * name with its loaded prefab and spawned objects. CustomizationData holds one of these for each
 * appearance part, for three pet slots and for four weapons.
 */
using UnityEngine;

public class ResInfo
{
    public string resName;
    public Object prefab;
    public GameObject resObj;

    public bool IsSame(string name)
    {
        // Uses Unity's object truth test, so a destroyed or unassigned resObj makes this false
        // even when the name still matches.
        return this.resName == name && this.resObj;
    }
}

public class WeaponInfo
{
    public string resName;
    public Object prefab;
    public GameObject main;
    public GameObject secondary;
    public bool IsSame(string name)
    {
        // The weapon counts as matching only while its main object exists; secondary is not
        // checked.
        return this.resName == name && this.main;
    }
}

public class CustomizationData
{
    public ResInfo head = new ResInfo();
    public ResInfo body = new ResInfo();
    public ResInfo ornament = new ResInfo();
    public ResInfo face = new ResInfo();

    public ResInfo pet = new ResInfo();
    public ResInfo guardianPet = new ResInfo();
    public ResInfo guardianPetRide = new ResInfo();

    /// <summary>
    /// Four slots are created up front so callers can index 0–3 without null checks.
    /// </summary>
    public WeaponInfo[] weapons = new WeaponInfo[4]{
        new WeaponInfo(), new WeaponInfo(),
        new WeaponInfo(), new WeaponInfo() };
}
