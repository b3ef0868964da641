/*
 * Flying obstacle that crosses the map horizontally and kills a moving knife on contact. Start
 * picks a side, height, speed and flip at random, and FixedUpdate moves it until it leaves the ±40
 * X band. A hit switches it to the dead state, hiding the body, showing the death effect and
 * telling the animator.
 */
using UnityEngine;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework;

public class Bird : MonoBehaviour {

    [SerializeField]
    private GameObject _showObj;
    [SerializeField]
    private GameObject _dieEffObj;
    [SerializeField]
    private Animator _animtor;



    private Vector3 spd;
    private Vector3 born;
    private ObjState _state;
    private int leftX = 40;
    // Use this for initialization
    void Start () {
        // dir is -1 or 1. With dir = 1 the bird starts at X 40 and moves left at 5 to 9 units per
        // second.
        int dir = Random.Range(0,2) * 2 - 1;
        born = new Vector3(leftX * dir,Random.Range(7f,20f),0);
        spd = new Vector3(-Random.Range(5,10) * dir,0,0);
        transform.localScale = new Vector3(-dir,1,1) * Random.Range(1f,2f);
        transform.localPosition = (born);
	}
	

	void FixedUpdate () {
        if (GameManager.S._isGameOver || GameManager.S._isGamePause)
        {
            return;
        }
		transform.Translate(spd*Time.deltaTime);
		// The strict comparison keeps a bird born exactly at ±40 alive, and dead birds also keep
		// moving until they are removed here.
		if(transform.localPosition.x > leftX || transform.localPosition.x < -leftX)	{
			Destroy(gameObject);
		}
	}

    private void OnTriggerEnter(Collider other) {
        if (_state == ObjState.STATE_DEAD){
            return;
        }
        if (other.gameObject.layer == ConstantSet.LAYER_WEAPONA ||
            other.gameObject.layer == ConstantSet.LAYER_WEAPONB){
            WeaponKnife3D knife = other.GetComponentInParent<WeaponKnife3D>();
            if (knife != null && knife._state == KnifeState.STATE_MOVING){
                knife.ResetPlayerCombo();
                knife.DestroySelf();
                _state = ObjState.STATE_DEAD;
                _showObj.SetActive(false);
                _dieEffObj.SetActive(true);
                _animtor.SetInteger("state",(int)ObjState.STATE_DEAD);
            }
        }
    }

    private void ExitDead(){
        Destroy(gameObject,3f);
    }
}
