/*
 * Keeps up to two birds alive: starting after 2 seconds, and then every 8 seconds, it adds one
 * bird child while fewer than two exist.
 */
using UnityEngine;

public class Birds : MonoBehaviour {
	private int birdnum;
	// Use this for initialization
	void Start () {
		birdnum = 2; 
		InvokeRepeating("makebird",2,8);
	}

	void makebird(){
		if(transform.childCount < birdnum){
			dupbird();
		}
	}

	void dupbird(){
		GameObject bird = Instantiate(Resources.Load<GameObject>("Prefabs/Maps/element/bird"));
		bird.transform.parent = transform;
	}
}
