/*
 * Keeps this object at a fixed offset from a target transform every frame, but only for up to five
 * seconds after each SetFollowNow call. After that, the pending StopFollow ends the following.
 */
using UnityEngine;

public class FollowObj : MonoBehaviour {

    private Transform _followerObj;
    private bool _isFollowing;
    private Vector3 _deltaPos;
	// Use this for initialization
	void Start () {
        StopFollow();
	}

    void Update()
    { 

	    if (_isFollowing && _followerObj!=null)
        {
            transform.position = _followerObj.position + _deltaPos;
        }
    }

    public void SetFollowNow(Transform obj, Vector3 delta)
    {
        _followerObj = obj;
        _isFollowing = true;
        _deltaPos = delta;
        // Cancelling first restarts the five-second window, so repeated calls extend the following
        // instead of being cut short by an older timer.
        CancelInvoke("StopFollow");
        Invoke("StopFollow", 5);
    }

    public void StopFollow()
    {
        _isFollowing = false;
    }
}
