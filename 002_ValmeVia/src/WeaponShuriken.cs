using UnityEngine;
using ValmeVia.Framework;

/// <summary>
/// Ninja bird shuriken. It tells the bird group when its flight is over ("nijiaShuriken" with
/// whether it hurt an enemy), so the group drops it from the shurikens still in play.
/// </summary>
public class WeaponShuriken : WeaponKnife3D {
    /// <summary>
    /// Every miss asks this before it resets the combo, so the group hears of it first.
    /// </summary>
    public override bool CanSendMessage(bool isHurtEnemy)
    {
        EventManager.S.dispatchEvent(ConstantSet.KEY_SHURIKEN, isHurtEnemy.ToString(), this);
        return true;
    }

    protected override void Target(Transform collision, GameObject coll, Vector3 hitPoint)
    {
        base.Target(collision, coll, hitPoint);
        if (this._hurtPlayer != null)
        {
            this.CanSendMessage(true);
        }
    }

    // A shuriken destroyed in hand or stuck in the saw is over too.
    private void OnDestroy()
    {
        this.CanSendMessage(this._hurtPlayer != null);
    }
}
