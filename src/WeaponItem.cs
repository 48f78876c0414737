/*
 * Plain data pair of an integer id and a weapon string, with no behaviour.
 */
using UnityEngine;

public class WeaponItem
{
    public int id;
    public string weapon;
}
