/*
 * Manual physics test. On start the child knives' rigidbodies become non-kinematic, and each press
 * of A turns on gravity and adds a unit torque about Z to every knife still present.
 */
using UnityEngine;

public class TestTorgue : MonoBehaviour {

    private WeaponKnife3D[] _testweapon;
    void Start () {
        if (_testweapon == null) {
            _testweapon = GetComponentsInChildren<WeaponKnife3D>();
            foreach (WeaponKnife3D item in _testweapon) {
                item._rigidBody.isKinematic = false;
            }
        }
    }
	
    void Update () {
        if (Input.GetKeyDown(KeyCode.A)) {
            if (_testweapon != null) {
                foreach (WeaponKnife3D item in _testweapon) {
                    // Destroyed knives compare equal to null and are skipped.
                    if (item == null) {
                        continue;
                    }
                    item._rigidBody.useGravity = true;
                    item._rigidBody.AddTorque(Vector3.forward);
                }
            }
        }
    }
}
