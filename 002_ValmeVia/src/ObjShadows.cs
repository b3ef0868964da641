/*
 * Moves this object under the target's horizontal position each frame while keeping the height it
 * had on Awake, and copies the rotation of the target's parent.
 */
using UnityEngine;

public class ObjShadows : MonoBehaviour {

	[SerializeField]private Transform _followerObj;
    private float _posY;
    void Awake()
    {
        _posY = transform.position.y;
    }

	void Update () {
        if (_followerObj != null)
        {
            transform.position = new Vector3(_followerObj.position.x,_posY,_followerObj.position.z);
            transform.rotation = _followerObj.transform.parent.rotation;
        }
	}
}
