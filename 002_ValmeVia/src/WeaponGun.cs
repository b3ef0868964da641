/*
 * Makes the thrown weapon a gun that fires physics bullets along its local negative up axis while
 * in flight. A human owner gets one bullet from a mouse click once the gun is moving. An AI
 * owner's gun is armed by a random roll when the base launch reaches its upward phase. It then
 * fires at most three bullets whenever a downward ray meets the LAYER_PLAYA layer.
 */
using DG.Tweening;
using UnityEngine;
using ValmeVia.Framework;



public class WeaponGun : WeaponKnife3D {	
	private bool _isEmission=false;
	[SerializeField]
	private Transform _emissionRoot;
	[SerializeField]
	private GameObject _fireEff;
	/// <summary>
	/// Shots left for an AI owner. Each ray hit that fires spends one, and reaching zero disarms
	/// the gun.
	/// </summary>
	private int _bulletLeft = 3;
	private void Update() {
		// Leaving the map's side rectangle removes the gun and ends the owner's streak, which
		// ResetPlayerCombo does only when CanSendMessage allows.
		if (MapManager.S != null && !MapManager.S.sideRect.Contains(this.transform.position)) {
			this.DestroySelf();	
            ResetPlayerCombo();
			return;
		}
		if (this._attachObj != null) {
			this.transform.position = this._attachObj.position + this._attachDelta;
			this.transform.rotation = Quaternion.Euler(_attachObj.rotation.eulerAngles + _rotateDelta);
		}
        if (this._player != null)
        { 
            if (this._player.isAi)
            { 
                if (_isEmission)
                { 
                    if(this._isCollision)
                        return;
                    RaycastHit hit;
                    // Inside this branch the owner is always AI, so the mask always ends up on
                    // LAYER_PLAYA.
                    int layer = ConstantSet.LAYER_PLAYB;
                    if (this._player.isAi)
                    {
                        layer = ConstantSet.LAYER_PLAYA;
                    }
                    int layerMask = 1 << layer;
				    // Casts 40 units along the barrel direction, the same direction each bullet is
				    // pushed. Without a hit, hit.transform stays null and nothing fires. A hit on
				    // several frames in a row fires on each of them until the bullets run out.
				    Physics.Raycast(this.transform.position, -this.transform.up, out hit, 40,layerMask);
				    Transform coll = hit.transform;
				    if(coll != null)
                    {
                        if (_bulletLeft > 0)
                        {
                            WeaponBullet bullet = CreateBullet();
                            bullet._rigidBody.AddForce(-this.transform.up * 100,ForceMode.Impulse );
                            this._bulletLeft--;
                            if (this._bulletLeft <= 0)
                            {
                                this._isEmission = false;
                            }
                        }
                    } 
                }
            }
            else
            {
                // A human fires only in STATE_MOVING, which the base sets 0.5 s after launch, and
                // only once, because SeparateEmission then sets _isEmission.
                if (_isEmission == false && Input.GetMouseButtonDown(0) && this._state == ValmeVia.Framework.EnumSet.KnifeState.STATE_MOVING)
                {
                    WeaponBullet bullet = CreateBullet();
                    bullet._rigidBody.AddForce(-this.transform.up * 100, ForceMode.Impulse);
                    SeparateEmission();
                }
            }
        }       
	} 
    /// <summary>
    /// For AI, arms the gun when a roll in 0..99 is at most injuryExtra plus injuryBase; a sum of
    /// 30 lets 0 through 30 pass, a 31% chance. The base StartMove calls it by name at the end of
    /// the upward phase.
    /// </summary>
    private void SeparateEmission()
    {
        if (this._player.isAi == true)
        {
            int iRandomValue = UnityEngine.Random.Range(0, 100);
            this._isEmission = iRandomValue <= _player._selfProp.injuryExtra + _player._actionProp.injuryBase;
        }
        else
        {
            this._isEmission = true;
        }

    }
	public override void DestroySelf() {
        base.DestroySelf();  
		this._isEmission = false;
	}
    
    public override void InitProperty(ValmeVia.Framework.PropertySet.WeaponProperty prop)
    {
        base.InitProperty(prop);
    }    
    /// <summary>
    /// Spawns a bullet at the emission root, turned to the gun's z angle, carrying the gun's
    /// property data and owner, and shows the muzzle effect. It starts in STATE_READYTOMOVE with
    /// gravity and becomes STATE_MOVING 0.1 s later.
    /// </summary>
    public WeaponBullet CreateBullet()
    {
        Transform obj = GameObject.Instantiate(GameManager.S._bulletPrefab).transform;
        obj.gameObject.SetActive(true);
        this._fireEff.SetActive(true);

        WeaponBullet weapon = obj.GetComponent<WeaponBullet>();
        weapon.InitProperty(this._property);
        weapon.InitData();
        obj.localScale = Vector3.one;
        obj.position = this._emissionRoot.position;
        obj.rotation = Quaternion.Euler(0, 0, this.transform.rotation.eulerAngles.z);
        // Copies the gun's layer onto every child, inactive ones included, so the bullet collides
        // as the owner's side. Children on LAYER_SIMULATE keep their own layer.
        Transform[] children = obj.GetComponentsInChildren<Transform>(true);
        int layer = this.gameObject.layer;
        foreach (Transform child in children)
        {
            if (child.gameObject.layer != ConstantSet.LAYER_SIMULATE)
            {
                child.gameObject.layer = layer;
            }
        }
        weapon.SetBelongPlayer(this._player);
        weapon._state = ValmeVia.Framework.EnumSet.KnifeState.STATE_READYTOMOVE;
        weapon._rigidBody.isKinematic = false;
        weapon._rigidBody.useGravity = true;
        weapon.SetTrailEmit(true);
        weapon.Invoke("ChangeMovingState", 0.1f);
        return weapon;
    }
}
