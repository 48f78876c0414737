/*
 * Instantiates the configured ornament prefabs in Awake and attaches each one under its chosen
 * root, or under this object when no root is set.
 */
using UnityEngine;

public class SimpleOrnamentLoader : MonoBehaviour
{
    [System.Serializable]
    public class OrnamentInfo
    {
        public GameObject ornament;
        public Transform root;
    }

    public OrnamentInfo[] ornaments = new OrnamentInfo[1];

    private void Awake()
    {
        foreach (var o in ornaments)
        {
            LoadOrnament(o);
        }
    }

    private void LoadOrnament(OrnamentInfo info)
    {
        if (info.ornament != null)
        {
            var clone = (GameObject)Instantiate(info.ornament);
            clone.transform.AttachToParent(info.root? info.root : transform, false);

            var character = gameObject.GetComponent<Character>();
            // When a Character is on this object and the clone has a renderer, OnRendererUpdated
            // is called so the character picks up the new renderers.
            if (character != null)
            {
                var renderer = clone.GetComponentInChildren<Renderer>();
                if (renderer != null)
                {
                    character.OnRendererUpdated();
                }
            }
        }
    }
}
