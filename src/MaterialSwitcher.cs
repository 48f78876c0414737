/*
 * Swaps the materials of every child MeshRenderer to one shared set and back. TurnOn saves each
 * renderer's materials and applies the set, TurnOff restores the saved ones, and Toggle picks
 * between the two.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialSwitcher : MonoBehaviour
{
    public Material[] materials;
    private Dictionary<string, Material[]> originMats = new Dictionary<string, Material[]>();

    public void TurnOn()
    {
        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer meshRenderer in meshRenderers)
        {
            // Only the first save per renderer name is kept, so repeated TurnOn calls keep the
            // real originals. Renderers with the same name share one entry.
            if (!originMats.ContainsKey(meshRenderer.name))
                originMats[meshRenderer.name] = meshRenderer.materials;
            meshRenderer.materials = materials;
        }   
    }

    public void TurnOff()
    {
        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer meshRenderer in meshRenderers)
        {
            if (originMats.ContainsKey(meshRenderer.name))
                meshRenderer.materials = originMats[meshRenderer.name];
        }
    }

    public void Toggle(bool turnOn)
    {
        if (turnOn)
            TurnOn();
        else
            TurnOff();
    }
}
