// Stand-in for NGUI's UIPlaySound (Tasharen): the game only checks for it; sound is inert.
using UnityEngine;

public class UIPlaySound : MonoBehaviour
{
}
