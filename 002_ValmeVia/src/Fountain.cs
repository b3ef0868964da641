/*
 * Rising and falling water column that slows knives passing through it. moveyup and moveydown
 * chain through Invoke with random heights, durations and pauses. A knife's velocity is cut to 30%
 * only on its first entry, tracked by onceInFountain.
 */
using UnityEngine;
using DG.Tweening;
using ValmeVia.Framework;

public class Fountain : MonoBehaviour {

	private Transform body;
	private Transform jinggai;
	// Use this for initialization
	void Start () {
		body = transform;
		jinggai = body.Find("jinggai");
		moveyup();
	}

	void moveyup(){
		body.DOKill(false);
		// It rises to Y 10–14 and waits 1–3 seconds before falling. The fall ends with a 3–5
		// second wait.
		body.DOLocalMoveY(Random.Range(10f,14f),Random.Range(1.6f,2.2f)).SetEase(Ease.Linear).OnComplete(()=>{
			Invoke("moveydown",Random.Range(1f,3f));
		});
	}

	void moveydown(){
		body.DOKill(false);
		body.DOLocalMoveY(Random.Range(2f,6f),Random.Range(1.6f,2.2f)).SetEase(Ease.Linear).OnComplete(()=>{
			Invoke("moveyup",Random.Range(3f,5f));
		});
	}

	private void OnTriggerEnter(Collider other) {
		if(other.gameObject.layer == ConstantSet.LAYER_WEAPONA || other.gameObject.layer == ConstantSet.LAYER_WEAPONB){
			WeaponKnife3D knife = other.GetComponentInParent<WeaponKnife3D>();
			if (knife != null && ! knife.onceInFountain){
                other.GetComponentInParent<Rigidbody>().velocity *= 0.3f;
				knife.onceInFountain = true;
			}
		}
	}

}
