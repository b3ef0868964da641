/*
 * Pooled grass effect that Reset shows at a position, then hides and passes to _DespawnAct one
 * second later.
 */
using UnityEngine;

public class DecorateGrass : MonoBehaviour {
	public System.Action<Transform> _DespawnAct;

	void SetRecircle(){		
		gameObject.SetActive(false);
		if(_DespawnAct!=null){
			_DespawnAct(this.transform);
		}
	}

	public void Reset(Vector3 pos){		
		transform.position=pos;
		gameObject.SetActive(true);		
		Invoke("SetRecircle",1f);
	}
}
