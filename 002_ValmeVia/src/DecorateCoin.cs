/*
 * Pooled physics coin that Reset launches with a random sideways and upward impulse plus spin,
 * then hides and hands to _DespawnAct shortly after it lands. A hit on anything but ground, or a
 * second ground hit, despawns it after 0.3 s.
 */
using UnityEngine;
using ValmeVia.Framework;

public class DecorateCoin : MonoBehaviour {
	[SerializeField]Rigidbody _rigid;
	bool _isCollider=false;
    public System.Action<Transform> _DespawnAct;

	void OnCollisionEnter(Collision collision){
		if (collision.gameObject.layer != ConstantSet.LAYER_GROUND)
		{
			Invoke("SetRecircle", 0.3f);
		}else{
			if (_isCollider)
			{
				Invoke("SetRecircle", 0.3f);
			}
			else
			{
				_isCollider = true;
				// On the first ground touch, a coin moving slower than 0.8 goes at once, and a
				// faster one gets 0.2 s to settle.
				if (_rigid.velocity.magnitude < 0.8f)
					SetRecircle();
				else
					Invoke("SetRecircle", 0.2f);
			}
		}
	}

	void SetRecircle(){		
		// The first timer to fire despawns the coin and drops the ones that later hits queued.
		CancelInvoke("SetRecircle");
		gameObject.SetActive(false);
		if(_DespawnAct!=null){
			_DespawnAct(this.transform);
		}
	}

	public void Reset(Vector3 pos){
		transform.position=pos;
		_isCollider=false;
		gameObject.SetActive(true);		
		_rigid.AddForce(new Vector3(Random.Range(-10f,10f),Random.Range(25f,35f),0f),ForceMode.Impulse);
		_rigid.AddTorque(- 60f* transform.forward, ForceMode.Impulse);
	}
}
