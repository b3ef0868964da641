/*
 * Hiding spot for AI players. An AI entering on a player layer is marked hidden and its transform
 * is hidden; leaving shows it again and clears the flag.
 */
using UnityEngine;
using DG.Tweening;
using ValmeVia.Framework;

public class HideGrass : MonoBehaviour {

    private void OnTriggerEnter(Collider collision) {
        if (collision.gameObject.layer == ConstantSet.LAYER_PLAYA ||
            collision.gameObject.layer == ConstantSet.LAYER_PLAYB
            ) {
            BasePlayer player = collision.transform.GetComponentInParent<BasePlayer>();
            if (player != null && player.isAi) {
                player._selfProp.isHide = true;
                TransformTools.Hide(player.transform);
            }
        }
    }
    
    private void OnTriggerExit(Collider collision) {
        // Exit does not check the layer, so any collider under an AI player restores it.
        BasePlayer player = collision.transform.GetComponentInParent<BasePlayer>();
        if (player != null && player.isAi) {
            TransformTools.Show(player.transform);
            player._selfProp.isHide = false;
        }
    }
}
