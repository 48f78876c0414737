/*
 * Holds the audio played for each hit variant: normal, critical, blocked, break and back attacks.
 */
using UnityEngine;

public class HitOnAudio : MonoBehaviour
{
    public BaseAudioInfo audioClip;
    public BaseAudioInfo critAudioClip;
    public BaseAudioInfo blockAudioClip;
    public BaseAudioInfo breakAttackAudioClip;
    public BaseAudioInfo backAttackAudioClip;
}
