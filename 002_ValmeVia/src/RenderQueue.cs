/*
 * Each frame, sets the render queue of every child renderer's material; reading Renderer.material
 * makes per-renderer copies, so other objects keep their queue.
 */
using UnityEngine;

public class RenderQueue : MonoBehaviour {
    public int _renderQueue = 3000;
    private Material[] _material;
    void Start () {
        _material = System.Array.ConvertAll(GetComponentsInChildren<Renderer>(), r => r.material);
    }
    void Update () {
        foreach (Material material in _material) {
           material.renderQueue = _renderQueue;
        }
    }
}
