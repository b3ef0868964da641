/*
 * Pushes a rigidbody along x with the map's wind force, pins z at 5, and moves it to the opposite
 * edge at a random height once it passes beyond ±50.
 */
using UnityEngine;

public class WindTrash : MonoBehaviour {

    Rigidbody _rigidBody;
	// Use this for initialization
	void Start () {
		_rigidBody = GetComponent<Rigidbody>();
        Reset(-49);
	}


	void OnDestroy() {
	}

    void changeWindDir(string isAi, object cusObj = null) {
    }


	Vector3 posV3;
    void Update () {
		_rigidBody.AddForce(Vector3.right * MapManager.S.windSpd, ForceMode.Force);
        posV3 = new Vector3(transform.localPosition.x,transform.localPosition.y,5);
        transform.localPosition = posV3;

		if (transform.localPosition.x > 50)
        {
            Reset(-49);
        }
		if (transform.localPosition.x < -50)
        {
            Reset(49);
        }
	}

	void Reset(int bornx) {
		transform.localPosition = new Vector3(bornx, Random.Range(10,20), 5);
		// Velocity is cleared before the push of five times the wind speed, so the moved object
		// does not keep its old speed.
		_rigidBody.velocity = Vector3.zero;
		_rigidBody.AddForce(Vector3.right * 5 * MapManager.S.windSpd, ForceMode.Force);
    }
}
