/*
 * Holds the effect lists for each hit variant, and each list starts as an empty array rather than
 * null.
 */
using UnityEngine;

public class HitOnFX : MonoBehaviour
{
    public BaseFX[] FXs = new BaseFX[0];
    public BaseFX[] critFXs = new BaseFX[0];
    public BaseFX[] blockFXs = new BaseFX[0];
    public BaseFX[] breakAttackFXs = new BaseFX[0];
    public BaseFX[] backAttackFxs = new BaseFX[0];
}
