/*
 * Scales its object between 1 and 1.02 without end, each half taking a random 1.8–2 s, through
 * alternating completion callbacks.
 */
using UnityEngine;

using DG.Tweening;

public class WaterWave : MonoBehaviour {

	private float scaleNum = 1.02f;

	void Start () {
		CloudUp();
	}
	
	private void CloudUp()
	{
		transform.DOScale (scaleNum, Random.Range (1.8f, 2f)).OnComplete(()=>{
			CloudDown();
		});
	}

	private void CloudDown()
	{
		transform.DOScale (1f, Random.Range (1.8f, 2f)).OnComplete(()=>{
			CloudUp();
		});
	}
}
