/*
 * Stack of grass blocks built on the enterStart event. A coroutine adds three to five blocks, one
 * per frame, with random spacing and yaw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrassBlocks : MonoBehaviour {

	private int height = 3;
	void Start () {
		EventManager.S.addEventListener("enterStart",EnterStart);
	}

	private void EnterStart(string str,object obj = null){
		StartCoroutine(initGrass(Random.Range(3,6)));
	}

	private IEnumerator initGrass(int num){
		for (int i = 0; i < num; i++) {
			GameObject cube = Instantiate (Resources.Load <GameObject> ("Prefabs/Maps/element/grassblock"));
			cube.transform.parent = transform;
			cube.transform.localScale = Vector3.one;
			// Each level sits 3 to 4 units above the last. For i = 2 with an extra 0.5, Y is 3 +
			// 3.5 × 2 = 10.
			cube.transform.localPosition = new Vector3 (0,3 +(height+ Random.Range(0,1f))*i ,0);
			cube.transform.localEulerAngles = new Vector3(0,Random.Range(-20,20),0);
			yield return null;
		}
	}

	private void OnDestroy() {
		EventManager.S.removeEventListener("enterStart",EnterStart);
	}

}
