// Stand-in for the A* Pathfinding Project's Seeker (global): the path-request component RichAI sits beside; it searches nothing.
using UnityEngine;

public class Seeker : MonoBehaviour
{
}
