using UnityEngine;

public class MapMoon : MapBase
{

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        // Physics.gravity is global, so -35 stays in effect after this map until something resets
        // it.
        Physics.gravity = new Vector3(0,-35,0);
	}
}
