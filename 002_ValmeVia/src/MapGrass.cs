using UnityEngine;

/// <summary>
/// Grass map that only runs MapBase startup.
/// </summary>
public class MapGrass : MapBase
{
    int height = 3;


    // Use this for initialization
    public override void Start()
    {
        base.Start();
	}

}
