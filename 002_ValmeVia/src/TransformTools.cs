/*
 * Static helpers that hide, show or recolour the renderers on a transform and its active children.
 */
using UnityEngine;

public class TransformTools {

    public static void Hide(Transform tra)
    {
        var renderer = tra.GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.enabled = false;
        }
        // GetComponentsInChildren also returns the root's own renderer and skips inactive objects.
        var renderers = tra.GetComponentsInChildren<Renderer>();
        foreach (Renderer item in renderers)
        {
            item.enabled = false;
        }
    }

    public static void Show(Transform tra)
    {
        var renderer = tra.GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.enabled = true;
        }
        var renderers = tra.GetComponentsInChildren<Renderer>();
        foreach (Renderer item in renderers)
        {
            item.enabled = true;
        }
    }

    public static void ChangeColor(Transform tra, Color color)
    {
        var renderer = tra.GetComponent<Renderer>();
        if (renderer != null)
        {
            // Reading .material gives each renderer its own material copy, so the colour does not
            // spread to other objects sharing the asset.
            renderer.material.color = color;
        }
        var renderers = tra.GetComponentsInChildren<Renderer>();
        foreach (Renderer item in renderers)
        {
            item.material.color = color;
        }
    }
}
