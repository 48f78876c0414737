/*
 * Random direction and ratio helpers plus degree and radian conversions. RandomForward rotates
 * world forward by a random yaw about the up axis, and TestRatio turns a probability into a yes or
 * no by comparing it with RandomRatio.
 */
using UnityEngine;
using System;

public static class MathHelper
{
    private const int RAND_MAX = 100000;

    public static Vector3 RandomForward()
    {
        var rot = RandomRatationByUp();
        var forward = Vector3.forward;
        return rot * forward;
    }

    public static Quaternion RandomRatationByUp()
    {
        return Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up);
    }

    /// <summary>
    /// Equal values fall to the else branch, so min gets a and max gets b.
    /// </summary>
    public static void GetComparedValue<T>(T a, T b, out T min, out T max) where T : IComparable<T>
    {
        if (a.CompareTo(b) > 0) {
			min = b;
			max = a;
		} else {
			min = a;
			max = b;
		}
    }

    /// <summary>无限趋近于max,但是不会等于max</summary>
    public static float RandomRatio(float max = 1.0f)
    {
        // The integer overload of Random.Range excludes RAND_MAX, so r runs from 0 to 99999 and
        // the result for max 1 tops out at 0.99999.
        int r = UnityEngine.Random.Range(0, RAND_MAX);
        return r * 1.0f / RAND_MAX * max;
    }

    public static bool TestRatio(float ratio)
    {
        // Ratios at or below zero never pass, and since RandomRatio stays below 1, any ratio of 1
        // or more always passes.
        if (ratio <= 0) {
            return false;
        }
        return RandomRatio() < ratio;
    }

    public static float Degree2Radian(float degree)
    {
        return degree * Mathf.Deg2Rad;
    }

    public static float Radian2Degree(float radian)
    {
        return radian * Mathf.Rad2Deg;
    }

    public static float CosDegree(float degree)
    {
        return Mathf.Cos(Degree2Radian(degree));
    }

    public static float SinDegree(float degree)
    {
        return Mathf.Sin(Degree2Radian(degree));
    }
}
