/*
 * Static, globally shared animation timing values: hit-pause frame counts and slow-motion speed
 * and time.
 */
using UnityEngine;

public class GlobalVariables
{
    //technical variables
    public static int attackPauseAnimFrame = 1;
    public static int gotHitPauseAnimFrame = 2;
    public static float slowAnimSpeed = 1.0f;
    public static float slowAnimTime = 0f;
}
