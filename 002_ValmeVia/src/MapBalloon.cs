/*
 * Balloon map that, after the base map setup, fills the balloons node with 30 balloons cloned from
 * random preBalls entries.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MapBalloon : MapBase {
 	private Rect rect;
	public List<GameObject> preBalls;
	public BalloonBoat myboat;
	public BalloonBoat aiboat;
	public Transform balloons;
	// Use this for initialization
	public override void Start () {
		base.Start();
		rect = new Rect(-25,5,40,40);
		makeBalloon(30);
	}

	private void makeBalloon(int num){
		for(int i = 0;i < num;i ++){
			GameObject balloon = Instantiate(preBalls[Random.Range(0,preBalls.Count)]);
			// The position is set before parenting, and assigning parent keeps the world position,
			// so rect spans world X -25 to 15 and Y 5 to 45.
			balloon.transform.localPosition = new Vector3(Random.Range(rect.x,rect.xMax),Random.Range(rect.y,rect.yMax),0);
			balloon.transform.parent = balloons;
		}
	}

}
