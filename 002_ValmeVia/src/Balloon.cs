/*
 * Balloon target: any trigger contact removes it, credits its type as score to the player of a
 * WeaponKnife3D found above the collider, and leaves a hit particle.
 */
using UnityEngine;
using DG.Tweening;
using ValmeVia.Framework.PropertySet;

public class Balloon : MonoBehaviour {

    public int type;
	void Start () {
		
	}
    private void OnTriggerEnter(Collider other) {
        // Destroy is deferred to the end of the frame, so the steps below still run.
        Destroy(gameObject);
        WeaponKnife3D knife = other.transform.GetComponentInParent<WeaponKnife3D>();
        if (knife != null) {
            knife._player.addScore(type);
        }
        dupHit(transform.localPosition);
    }

    private GameObject dupHit(Vector3 pos){
        GameObject hitNode = Instantiate<GameObject>((GameObject)Resources.Load("Prefabs/particles/CFX_Hit_Blue"));
        hitNode.transform.parent = transform.parent;
        hitNode.transform.localPosition = pos;
        return hitNode;
    }
}
