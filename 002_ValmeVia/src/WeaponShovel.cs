/*
 * Variant of the thrown weapon with a lower spawn offset and its own per-frame bounds and
 * attachment handling.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 安娜作弊技能武器.
/// </summary>
public class WeaponShovel : WeaponKnife3D {
    private void Awake()
    {
        this.bornOffsetY = -0.21f;
    }
    /// <summary>
    /// Unlike the base Update, this has no UI exemption; leaving the map resets the combo, then
    /// destroys the weapon.
    /// </summary>
    private void Update() {
		if (MapManager.S != null && !MapManager.S.sideRect.Contains(this.transform.position)) {
            this.ResetPlayerCombo();
			this.DestroySelf();	
			return;
		}
		if (this._attachObj != null) {
			this.transform.position = this._attachObj.position + this._attachDelta;
			this.transform.rotation = Quaternion.Euler(_attachObj.rotation.eulerAngles + _rotateDelta);
		}
	}
}
