/*
 * Grass block that stops knives. Any weapon-layer collision throws grass at the first contact
 * point, and a knife that is still moving also loses the player's combo and is destroyed along
 * with the block.
 */
using UnityEngine;
using DG.Tweening;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework;

public class GrassBlock : MonoBehaviour {

	private void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.layer == ConstantSet.LAYER_WEAPONA ||
            collision.gameObject.layer == ConstantSet.LAYER_WEAPONB)
        {
            DecorateManager.GrassFly(collision.contacts[0].point);
            WeaponKnife3D knife = collision.gameObject.GetComponentInParent<WeaponKnife3D>();
            if (knife != null && knife._state == KnifeState.STATE_MOVING) {
                knife.ResetPlayerCombo();
                knife.DestroySelf();
                Destroy(gameObject);
            }
        }
	}
}
