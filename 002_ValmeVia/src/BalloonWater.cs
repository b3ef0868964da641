/*
 * Water surface that reacts to knives. A knife entering its trigger starts a 0.2-second cooldown,
 * shakes the camera for non-AI players, and spawns a splash at the knife's X on the water line.
 */
using UnityEngine;
using DG.Tweening;
using ValmeVia.Framework.PropertySet;
public class BalloonWater : MonoBehaviour {
    private GameObject aiwater;
    private GameObject mywater;
    private bool inCD;
    // Use this for initialization
    void Start () {
		
	}
    private void OnTriggerEnter(Collider other) {
        WeaponKnife3D knife = other.transform.GetComponentInParent<WeaponKnife3D>();
        // inCD drops further contacts until cdtime clears it, so one pass gives one splash.
        if (knife != null && !inCD) {
            inCD = true;
            if(!knife._player.isAi){
                CameraShake.S.setTarget(knife._player._weaponNext.transform, 15f);
            }
            // The knife's world X is combined with the parent's local Y, and the splash is placed
            // in the grandparent's local space.
            dupWater(new Vector3(knife.transform.position.x,transform.parent.localPosition.y,0));
            Invoke("cdtime",0.2f);
        }
        
    }

    private void cdtime(){
        inCD = false;
    }

    private void removeAIWater() {
        Destroy(aiwater);
        aiwater = null;
    }

    private void removeMYWater() {
        Destroy(mywater);
        mywater = null;
    }

    private GameObject dupWater(Vector3 pos){
        GameObject water = Instantiate<GameObject>((GameObject)Resources.Load("Prefabs/particles/CFX_Splash"));
        water.transform.parent = transform.parent.parent;
        water.transform.localPosition = pos;
        return water;
    }
}
