using UnityEngine;
using DG.Tweening;
using ValmeVia.Framework.EnumSet;

public class GrassBlock : MonoBehaviour {

	private void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.layer == 11 ||
            collision.gameObject.layer == 12)
        {
            // Grass flies up on any knife contact, but only a moving knife destroys the block.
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
