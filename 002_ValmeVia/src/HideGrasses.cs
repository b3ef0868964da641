/*
 * Builds a row of grass copies from the template prefab under this object, one copy per frame in a
 * coroutine, and hides the template once the row is done.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class HideGrasses : MonoBehaviour {

    public GameObject preGrass;
    int height = 3;

	// Use this for initialization
	void Start () {
	}

    void EnterStart(string str, object obj = null) {
    }


    private IEnumerator initGrass(int num)
    {
        for (int i = 0; i < num; i++)
        {
            GameObject cube = GameObject.Instantiate(preGrass);
            cube.transform.parent = transform;
            cube.transform.localScale = Vector3.one * height;
            // X starts at -25, and each step adds height plus a random 3 to 5, so copy 1 lands
            // between -19 and -17.
            cube.transform.localPosition = new Vector3(-25 + (height + Random.Range(3f, 5f)) * i, 0, 0);
            cube.transform.localEulerAngles = new Vector3(0, Random.Range(0,360), 0);
            yield return null;
        }
        preGrass.SetActive(false);
    }



}
