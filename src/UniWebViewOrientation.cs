/*
 * Web view orientation: Portrait (0) or LandScape.
 */
using UnityEngine;

public enum UniWebViewOrientation
{
    Portrait,
    LandScape
}
