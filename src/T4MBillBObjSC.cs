/*
 * Component that holds Renderer and Transform references hidden from the Inspector.
 */
using UnityEngine;
	public class T4MBillBObjSC : MonoBehaviour {
		[HideInInspector]
		public Renderer Render;
		[HideInInspector]
		public Transform Transf;
	}
