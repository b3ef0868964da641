using System.Collections.Generic;
using UnityEngine;
using ValmeVia.Framework.EnumSet;

/// <summary>
/// The bomb: it blows up when its edge meets the ground.
/// </summary>
public class WeaponBoom : WeaponKnife3D {
    /// <summary>
    /// The blast hurts every living enemy with a head, body or leg within damagearea of the bomb,
    /// twice as hard within half of it (HURT_BOOM_IN, else HURT_BOOM_OUT). True when it hurt one.
    /// </summary>
    public bool BombDamager()
    {
        Vector3 center = this.transform.position;
        Transform enemyRoot = this._player.isAi ? GameManager.S._playerRoot : GameManager.S._aiRoot;
        List<BasePlayer> hurts = new List<BasePlayer>();
        List<Transform> parts = new List<Transform>();
        foreach (Transform part in enemyRoot.GetComponentsInChildren<Transform>())
        {
            if (!part.CompareTag("head") && !part.CompareTag("body") && !part.CompareTag("leg"))
                continue;
            if (Vector3.Distance(part.position, center) > this._property.damagearea)
                continue;
            BasePlayer hurt = part.GetComponentInParent<BasePlayer>();
            if (hurt == null || hurt.IsDead())
                continue;
            // Each fighter is hit once, at its part nearest the blast.
            int index = hurts.IndexOf(hurt);
            if (index < 0)
            {
                hurts.Add(hurt);
                parts.Add(part);
            }
            else if (Vector3.Distance(part.position, center) < Vector3.Distance(parts[index].position, center))
            {
                parts[index] = part;
            }
        }
        for (int i = 0; i < hurts.Count; i++)
        {
            Transform part = parts[i];
            HurtPart hurtPart = part.CompareTag("head") ? HurtPart.HURT_HEAD : part.CompareTag("body") ? HurtPart.HURT_BODY : HurtPart.HURT_LEG;
            HurtPart boomPart = Vector3.Distance(part.position, center) * 2 <= this._property.damagearea ? HurtPart.HURT_BOOM_IN : HurtPart.HURT_BOOM_OUT;
            hurts[i].BeAttacked(hurtPart, this, part.position, boomPart);
            this._hurtPlayer = hurts[i];
        }
        return hurts.Count > 0;
    }

    /// <summary>
    /// Called by name at the top of an AI throw, when the bomb has turned face down: it stops
    /// turning so it comes down on its edge.
    /// </summary>
    private void SeparateEmission()
    {
        this._rigidBody.angularVelocity = Vector3.zero;
    }
}
