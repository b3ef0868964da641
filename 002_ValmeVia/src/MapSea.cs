/*
 * Scrolls the background and sea textures every frame, the background slowly one way and the sea
 * quickly the other way, after the base map setup has run.
 */
using UnityEngine;

public class MapSea : MapBase
{
    public SeaBoat myboat;
    public SeaBoat aiboat;

    public MeshRenderer bg;
    Vector2 bgv2;
    Vector2 bgspd;

    public MeshRenderer sea;
    Vector2 seav2;
    Vector2 seaspd;

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        bgv2 = Vector2.zero;
        bgspd = new Vector2(0.02f, 0);

        seav2 = Vector2.zero;
        seaspd = new Vector2(-5.2f, 0);
    }
	
	// Update is called once per frame
	public void Update () {
        // Scaling by deltaTime makes the speeds units per second rather than per frame.
        bgv2 += bgspd * Time.deltaTime;
        seav2 += seaspd * Time.deltaTime;
        bg.material.SetTextureOffset("_MainTex", bgv2);
        sea.material.SetTextureOffset("_MainTex", seav2);
	}
}
