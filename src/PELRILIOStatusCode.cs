/*
 * Holds shared integer status codes, defining only SUCCESS, as zero.
 */
using UnityEngine;

public class PELRILIOStatusCode {
    public const int SUCCESS = 0;
}
