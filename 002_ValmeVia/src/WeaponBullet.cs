using UnityEngine;

/// <summary>
/// A gun's bullet. WeaponGun.CreateBullet launches it on the frame it is made.
/// </summary>
public class WeaponBullet : WeaponKnife3D {
    /// <summary>
    /// Start runs on the frame after the launch, so the base reset (kinematic, STATE_INIT) would
    /// freeze the bullet; only the collision mode is kept.
    /// </summary>
    public override void Start() {
        this._rigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
    }
}
