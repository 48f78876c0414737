/*
 * Pairs a string key with a string value, both set by the constructor.
 */
using UnityEngine;

public class KeyValue
{
    public string key;
    public string value;

    public KeyValue(string key, string value)
    {
        this.key = key;
        this.value = value;
    }
}
