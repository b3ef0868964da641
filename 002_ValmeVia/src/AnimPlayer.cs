/*
 * Relays ExitDead to the attached Bird through a zero-delay Invoke.
 */
using UnityEngine;

public class AnimPlayer : MonoBehaviour {
	[SerializeField]
	private Bird _attachObj;
	void ExitDead(){
		if (_attachObj != null)
			_attachObj.Invoke ("ExitDead", 0);
	}
}
