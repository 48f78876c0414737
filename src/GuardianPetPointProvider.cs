/*
 * Serializable settings that pick a random offset around a target. Setup records the pet and
 * target transforms. CalcPoint returns a MathHelper.RandomForward direction scaled by a radius in
 * [radiusMin, radiusMax], plus a height in [heightMin, heightMax].
 */
using System;
using UnityEngine;

[Serializable]
public class GuardianPetPointProvider
{
    public float radiusMin = 1.0f;
    public float radiusMax = 2.0f;
    public float heightMin = 1.0f;
    public float heightMax = 2.0f;

    public Transform selfTr { get; private set; }
    public Transform targetTr { get; private set; }

    public void Setup(GuardianPet pet, FightableCharacter target)
    {
        selfTr = pet.transform;
        targetTr = target.transform;
    }

    public Vector3 CalcPoint()
    {
        // The float overload of Random.Range can return either end, so the defaults give a radius
        // from 1.0 to 2.0 inclusive.
        float radius = UnityEngine.Random.Range(radiusMin, radiusMax);
        float height = UnityEngine.Random.Range(heightMin, heightMax);
        Vector3 point = MathHelper.RandomForward() * radius + Vector3.up * height;

        return point;
    }
}
