// Stand-in for Unity Standard Assets' BlurEffect image effect: a component that can be switched on and off, renders nothing.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
}
