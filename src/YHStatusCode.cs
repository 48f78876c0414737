/*
 * The callback code that YHCallbackMessage handlers compare against to decide success.
 */
using UnityEngine;

public class YHStatusCode
{
    public const int SUCCESS = 0;
}
