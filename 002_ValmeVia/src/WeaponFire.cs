using UnityEngine;

/// <summary>
/// The burning weapon; GameManager lights it when its fighter comes in.
/// </summary>
public class WeaponFire : WeaponKnife3D {
    public GameObject _fireOnEff;

    public void SetFireOn(bool isOn) {
        this._fireOnEff.SetActive(isOn);
    }
}
