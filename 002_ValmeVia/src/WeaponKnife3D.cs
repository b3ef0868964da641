/*
 * Drives a thrown weapon through its life. It waits kinematic in STATE_INIT, is launched by one of
 * the StartMove overloads, and turns STATE_MOVING half a second later; only then do contacts
 * count. OnCollisionEnter sends blade contacts to TargetHitEdge, which handles the saw target,
 * ground, boxes and players, the last through Target, where the weapon sticks to a body part,
 * scores and hurts the player. Other contacts run the ColliderLogic coroutine, which slows the
 * weapon and schedules its removal. The shared _isCollision and _isTrigger flags let only the
 * first real contact score, and several paths end in DestroySelf, whose teardown runs once.
 */
using System.Collections; 
using DG.Tweening;
using UnityEngine;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework;

public class WeaponKnife3D : MonoBehaviour {
	[Header("Widget")]
	public Rigidbody _rigidBody;
	public Transform artbody;
    [SerializeField]
    protected TrailRenderer _whitetrails;
	[SerializeField]
	private GameObject _collidersRoot;
	[HideInInspector]
	public BasePlayer _player;
    protected BasePlayer _hurtPlayer = null;
    protected ValmeVia.Framework.PropertySet.WeaponProperty  _property;
	private KnifeState _selfState;
	[HideInInspector]
    public KnifeState _state
    { 
        get { return this._selfState; }
	    // Each STATE_STOP assignment through this property, repeats included, adds one to the
	    // owner's alwaysUnHit while _hurtPlayer is still null. So the saw hit and InitStaticDate
	    // count this way too.
	    set { 
            this._selfState = value;
            if (value == KnifeState.STATE_STOP)
            {
                if (this._hurtPlayer == null && this._player != null)
                {
                    this._player.alwaysUnHit += 1;
                }
            }	    
        }
    }
	private bool _gold = false;
    /// <summary>
    /// 设置是否为金刀  
    /// </summary>
	[HideInInspector]
    public bool _isGold
    {
        get { return this._gold; }
            // With an owner set, this swaps in a fresh copy of one of four loaded materials,
            // picked by the gold flag and by whether the owner is AI. Without an owner, only the
            // flag changes.
            set {
            this._gold = value;
            if (this._player != null)
            {
                if (value)
                {
                    if (this._player.isAi)
                    {
                        this.artbody.GetComponent<Renderer>().sharedMaterial = Instantiate(Resources.Load<Material>("Prefabs/Weapons/mat/wuqi03Gold"));
                    }
                    else
                    {
                        this.artbody.GetComponent<Renderer>().sharedMaterial = Instantiate(Resources.Load<Material>("Prefabs/Weapons/mat/wuqi04Gold"));

                    }
                }
                else
                {
                    if (this._player.isAi)
                    {
                        this.artbody.GetComponent<Renderer>().sharedMaterial = Instantiate(Resources.Load<Material>("Prefabs/Weapons/mat/wuqi01"));
                    }
                    else
                    {
                        this.artbody.GetComponent<Renderer>().sharedMaterial = Instantiate(Resources.Load<Material>("Prefabs/Weapons/mat/wuqi02"));
                    }
                }
            }
	    }
    }

	/// <summary>
	/// 碰撞体御架，只得到的时候，链接对象。
	/// </summary>
	protected bool _isCollision;
	/// <summary>
	/// _isTrigger is set when the weapon stops inside a target (the saw or a player hit), and
	/// _isCollision by the first counted contact. Start and InitData clear both, and the hit paths
	/// check them so a later contact cannot score again.
	/// </summary>
	protected bool _isTrigger;
    /// <summary>
    /// 附加物体
    /// </summary>		
    protected Transform _attachObj = null;
    /// <summary>
    /// 附着点与碰撞点的偏移
    /// </summary>
    protected Vector3 _attachDelta;
    /// <summary>
    /// 附着点旋转的角度
    /// </summary>
    protected Vector3 _rotateDelta;

    public float bornOffsetY = 0;

    /// <summary>
    /// 喷泉能力一次即可
    /// </summary>
    public bool onceInFountain = false;
    private float  flashValue = 0;

    /// <summary>
    /// Guard that lets DestroySelf run its teardown only once.
    /// </summary>
    protected bool isDestroy;
    /// <summary>
    /// Tilt amplitude in degrees for the saw shake; startShock resets it to 12 before each shake.
    /// </summary>
    private float maxShockNum = 20;
	public virtual void Start() {
        this.isDestroy = false;
		this._isCollision = false;
		this._isTrigger = false;
		// Continuous dynamic detection keeps a fast throw from passing through thin colliders
		// between physics steps.
		this._rigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		this._state = KnifeState.STATE_INIT;
		this._rigidBody.isKinematic = true;
		this._attachDelta = Vector3.zero;
        this.SetTrailEmit(false);
	} 
	private void FixedUpdate()
	{ 
		// Wind pushes along world x on every physics step while windSpd is not zero; a negative
		// value pushes left.
		if (MapManager.S.windSpd != 0)
		{ 
			wind();
		}
	} 
	public void wind()
	{ 
		this._rigidBody.AddForce(Vector3.right * MapManager.S.windSpd, ForceMode.Force);
	}
	private void Update() {
        // UI-tagged copies are display only. They skip the bounds check, and DestroySelf never
        // removes them.
        if (this.gameObject.CompareTag("UI"))
        {
            return;
        }
		// Leaving the map counts as a miss, so the combo is reset before the weapon is removed.
		if (MapManager.S != null && !MapManager.S.sideRect.Contains(this.transform.position)) {
            ResetPlayerCombo();
            DestroySelf();
            return;
		}
		// While attached to a target point, the weapon is pinned to it each frame at the stored
		// offset, with _rotateDelta added to its rotation.
		if (this._attachObj != null) {
			this.transform.position = this._attachObj.position + this._attachDelta;
			this.transform.rotation = Quaternion.Euler(_attachObj.rotation.eulerAngles + _rotateDelta);
		}
	}
	private void OnCollisionEnter(Collision collision) {
        this.SetTrailEmit(false);
        // Only the first contact point is read, and the collider of this weapon that touched
        // decides the route. A collider named "edge" takes the blade path; any other takes the
        // bounce path.
        if (collision.contacts[0].thisCollider.name == "edge")
		{ 
            TargetHitEdge(collision, collision.contacts[0].point);
        }
        else
        {
            TargetHitBack(collision);
        }
	}
	void OnCollisionExit(Collision collision) {
	}
    void OnTriggerEnter(Collider collision)
    {
    }
    void OnTriggerExit(Collider collision)
    {
    }

    /// <summary>
    /// Mass comes from the property data. The power-based StartMove multiplies its impulse by it,
    /// so the launch speed stays the same for any mass.
    /// </summary>
    public virtual void InitProperty(WeaponProperty prop)
    {
        this._property = prop;		
		this._rigidBody.mass = prop.mass;
    }
	public void SetBelongPlayer(BasePlayer player) {
		this._player = player;
	} 
	/// <summary>
	/// 判断飞出去的物体是否能释放出技能
	/// </summary>
	/// <returns><c>true</c>, if object stop moving  was ised, <c>false</c> otherwise.</returns>
	protected bool IsObjStopMoving()
	{ 
		// True only while the object is active and in STATE_MOVING with x and y speed
		// approximately zero; z speed is ignored.
		if (this.gameObject.activeSelf && this._state == KnifeState.STATE_MOVING)
		{ 
			if (Mathf.Approximately(this._rigidBody.velocity.x, 0))
			{ 
				if (Mathf.Approximately(this._rigidBody.velocity.y, 0))
				{ 
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Readies a fresh copy to be thrown: flags cleared, kinematic without gravity, STATE_INIT, and
	/// the owner's combo reset with ResetCombo(false, true), not the (true, false) used on misses.
	/// </summary>
	public void InitData() {
		this._isCollision = false;
		this._isTrigger = false;
		this._rigidBody.useGravity = false;
        this._rigidBody.isKinematic = true;
        this._state = KnifeState.STATE_INIT;
        if (this._player != null)
        {
            this._player.ResetCombo(false, true);
        }
	}
	/// <summary>
	/// Stops the weapon where it is. A stop not attached to a target point is a miss: the combo is
	/// reset and the weapon destroyed. The STOP also goes through the _state setter.
	/// </summary>
	protected void InitStaticDate() {
		this._isCollision = false;
		this._isTrigger = false;
		this._state = KnifeState.STATE_STOP;
		this._rigidBody.isKinematic = true;
		this._rigidBody.useGravity = false;
		if (this._attachObj == null) {
            if (_player != null)
            {
                _player.ResetCombo(false, true);
            }			
			this.DestroySelf();
		}
	}

	/// <summary>
	/// It unregisters itself from the hurt player and the owner, kills running transform tweens
	/// without completing them, and destroys the object. Later calls, for example from a pending
	/// Invoke, return at once; any exception is logged, not thrown.
	/// </summary>
	public virtual void DestroySelf() {
        try
        {
            if (this.isDestroy)
            {
                return;
            }
            // UI copies return before isDestroy is set, so every call on them returns here.
            if (this.gameObject != null && this.gameObject.CompareTag("UI"))
            {
                return;
            }
            this.isDestroy = true;
            if (this.gameObject != null)
            {
                if (this._hurtPlayer != null)
                {
                    this._hurtPlayer.RemoveWeaponControl(this.DestroySelf);
                }
                if (this._player != null)
                {
                    this._player.RemoveWeaponControl(this.DestroySelf);
                }
                this.transform.DOKill(false);
                GameObject.Destroy(this.gameObject);
            }
        }
        catch (System.Exception ex)
        {
            Debugger.Debuger._i(ex.ToString());
        }
	}
	/// <summary>
	/// Ends the owner's streak as a miss when CanSendMessage allows it.
	/// </summary>
	public void ResetPlayerCombo()
	{ 
		if (this._player != null && this.CanSendMessage(false)) { 
            this._player.ResetCombo(true, false);
		}
	}
	/// <summary>
	/// Launch used once the owner is in STATE_ATTACK_OVER. An impulse of power times mass gives a
	/// velocity change equal to power. A stopped weapon ignores the call.
	/// </summary>
	public void StartMove(PowerTime force, bool isInjury = true) {
		if (this._state == KnifeState.STATE_STOP) {
			return;
		}
		if (this._player.objS != ObjState.STATE_ATTACK_OVER)
		{
			return;
		}
		this._state = KnifeState.STATE_READYTOMOVE;
		this._rigidBody.isKinematic = false;
		this._rigidBody.useGravity = true;		
		this._rigidBody.AddForce(new Vector3(force.power.x, force.power.y, force.power.z) * this._rigidBody.mass, ForceMode.Impulse);
		int torqueNum;
		if (isInjury)
		{
			// Int Random.Range excludes its upper bound, hence the +1; a throw with isInjury false
			// may roll up to 45 more.
			torqueNum = UnityEngine.Random.Range(this._property.rotateMin,this._property.rotateMax+1);
		}
		else
		{
			torqueNum = UnityEngine.Random.Range(this._property.rotateMin,this._property.rotateMax+1+ 45);			
		}
		torqueNum += (int)transform.localRotation.eulerAngles.z;
		// The current z angle is added, then eight full turns, divided by inertia times flight
		// time. E.g. rotateMin = rotateMax = 90, z 0, inertia 2, time 1.5 gives (90 + 2880) / 3 =
		// 990.
		float addTorque = (torqueNum + 360 * 8) / (this._property.inertia * force.time);
		// Boom and gun weapons get one extra turn instead of eight, over the upward phase only.
		// SeparateEmission, which WeaponGun defines, is then invoked by name at the end of that
		// phase.
		if (this as WeaponBoom || this as WeaponGun)
		{
			addTorque = (torqueNum + 360) / (this._property.inertia * force.upPhaseTime);
			Invoke("SeparateEmission", force.upPhaseTime);
		}		
		this._rigidBody.AddTorque(Vector3.forward * addTorque);
		
        this.SetTrailEmit(true);
        // Contacts are ignored until ChangeMovingState, called by name, sets STATE_MOVING 0.5 s
        // later.
        Invoke("ChangeMovingState", 0.5f);
	}
	/// <summary>
	/// Launch from a drag between two points, allowed only while the owner is in STATE_ATTACK or
	/// STATE_ATTACK_STANDBY. For a bird, its _parent is checked instead.
	/// </summary>
	public void StartMove(Vector3 start, Vector3 end) {
		if (this._state == KnifeState.STATE_STOP) {
			return;
		}
		if (this._player as PlayerBird)
		{ 
			PlayerBird holder = ((PlayerBird)this._player)._parent;
			if (holder.objS != ObjState.STATE_ATTACK && holder.objS != ObjState.STATE_ATTACK_STANDBY)
			{
				return;
			}
		}
		else
		{
			if (this._player.objS != ObjState.STATE_ATTACK && this._player.objS != ObjState.STATE_ATTACK_STANDBY)
			{
				return;
			}
		}
		this._state = KnifeState.STATE_READYTOMOVE;
		this._rigidBody.useGravity = true;
		this._rigidBody.isKinematic = false;
		// The xy drag is scaled by power and by 1.5625 times screen scale, then lengthened by 1000
		// along itself. E.g. drag (2,1), power 10, scale 1: (31.25, 15.625) plus about (894, 447)
		// gives about (925, 463). A zero drag gives zero force, because its normalized vector is
		// zero.
		Vector3 force = new Vector3(end.x - start.x, end.y - start.y, 0);
		force *= this._property.power;
		force *= 1.5625f * GameManager.S.ScreenScale;
		force += force.normalized * 1000;
		this._rigidBody.AddForce(force);
		this._rigidBody.AddTorque(Vector3.forward * this._property.torgue);
        this.SetTrailEmit(true);
        Invoke("ChangeMovingState", 0.5f);
	} 
	private void ChangeMovingState() {
		this._state = KnifeState.STATE_MOVING;
	}
    /// <summary>
    /// Clones this weapon at its own position with the same property data, kinematic and in
    /// STATE_INIT.
    /// </summary>
    public WeaponKnife3D CreateKnife()
    {
        Transform obj = GameObject.Instantiate(this.gameObject).transform;
        obj.gameObject.SetActive(true);
        WeaponKnife3D weapon = obj.GetComponent<WeaponKnife3D>();
        weapon.InitProperty(this._property);
        weapon.InitData();                       
        obj.localScale = Vector3.one;
		obj.position = this.transform.position;
		// initAngle holds three angles separated by '-', so "0-0-90" gives Euler(0, 0, 90).
		string[] strFloats = weapon._property.initAngle.Split('-');
		obj.localRotation = Quaternion.Euler(float.Parse(strFloats[0]), float.Parse(strFloats[1]), float.Parse(strFloats[2]));
        return weapon;
    }
    /// <summary>  
    /// 设置拖尾效果  
    /// </summary>  
    /// <param name="isEmit"></param>  
    public virtual void SetTrailEmit(bool isEmit)
    {
        if (this._whitetrails != null) 
        {
            this._whitetrails.enabled = isEmit;
        }
    }

    /// <summary>
    /// Gate for the combo resets on misses. The base always allows them and ignores isHurtEnemy.
    /// </summary>
    public virtual bool CanSendMessage(bool isHurtEnemy)
    {
        return true; 
    }
    /// <summary>
    /// 刀刃打击边缘
    /// </summary>
    /// <param name="collision"></param>
    private void TargetHitEdge(Collision collision,Vector3 collPoint)
    {
        // Blade contacts count only while STATE_MOVING. The struck object picks the branch: the
        // saw target, ground or a box, a player layer, or anything else.
        if (collision != null && collision.gameObject != null)
        {
            if (this._state != KnifeState.STATE_MOVING)
            {
                return;
            } 
            GameObject coll = collision.gameObject;
			// The object named "dianjufly" catches the weapon. The hit scores +1 for a human owner
			// and -1 for AI, doubled in attachScore when the owner is gold. The weapon is parented
			// under the saw's "knife" child, and the shake then destroys it.
			if (coll.gameObject.name == "dianjufly") {
				this._state = KnifeState.STATE_STOP;
				this._rigidBody.isKinematic = true;
				this._isTrigger = true;
				int modulus = 1;
				if (this._player.isAi)
				{
					modulus = -1;
				}
				bool isCombo = this._player.AddCombo();
				int attachScore = modulus;
				if (this._player._selfProp.isGold)
				{
					attachScore *= 2;
				}
				if (this._player.GetPlayerComboLogic())
				{
					_player.SetGoldProperty(true); 
				}
				// The combo event is sent only for a human owner whose combo grew. A bird child
				// reports its parent's ComboNum.
				if (!this._player.isAi && isCombo)
				{ 
					BasePlayer ComboPlayer = this._player;
					if (ComboPlayer as PlayerBird)
					{ 
						PlayerBird birdSelf = (PlayerBird)ComboPlayer;
						if (birdSelf._isChild == true)
						{
							ComboPlayer = birdSelf._parent;
						}
					}
					EventManager.S.dispatchEvent("combo", ComboPlayer.ComboNum.ToString(), null);
				}
				coll.gameObject.GetComponentInParent<DianJuFly>().getScore(modulus, attachScore, collPoint);
				this.transform.parent = coll.transform.Find("knife");
				this.startShock();
				
			} else if (coll.layer == ConstantSet.LAYER_GROUND || coll.CompareTag("box"))
            { 
				bool isFlipKillAdd = false;
                // A boom weapon bursts on ground or boxes. If BombDamager reports damage, the
                // burst counts as a combo hit and skips the miss reset below. The blast effect
                // lives 1 s; the weapon is destroyed, yet the rest of this branch still runs in
                // this frame.
                if (this as WeaponBoom)
                {
                    WeaponBoom selfobj = this as WeaponBoom;
                    if (selfobj.BombDamager())
                    { 
                        //飞刀爆炸相当于 非作弊的自杀
                        if (this._player != null)
                        {
                            this._player.AddCombo();
                            isFlipKillAdd = true;
                            if (this._player.GetPlayerComboLogic())
                            {
                                _player.SetGoldProperty(true);
                            }
                        }
                    }
                    else
                    {
                        this._player.PlayGroundAudio();
                    }
                    if (this._player != null)
                    {
                        GameObject boomEff = GameObject.Instantiate(this._player._boomEff);
                        boomEff.transform.position = this.transform.position;
                        boomEff.name = "BoomEffect";
                        boomEff.SetActive(true);
                        GameObject.Destroy(boomEff, 1.0f);
                    }                    
                    this.DestroySelf();
                }
                // Only a first contact sends the flip event, plays the ground sound and moves a
                // tumbler it belongs to.
                if (!this._isTrigger &&
                    !this._isCollision)
                {
                    EventManager.S.dispatchEvent("flip", string.Empty, collPoint);
                    this._player.PlayGroundAudio();
					PlayerTumbler holder = coll.GetComponentInParent<PlayerTumbler>();
					if (holder != null)
					{
						holder.TumnlerMove(true);
					}
                }
				if (!isFlipKillAdd && this._player != null && this.CanSendMessage(false))
				{ 
					this._player.ResetCombo(true, false);
				}
                this._isCollision = true;                
                // Bullets are removed on ground, box and other non-player contacts, and on a
                // player layer only once they have already hit.
                if (this as WeaponBullet)
                {
                    this.DestroySelf();
                }
            }
            else if (coll.layer == ConstantSet.LAYER_PLAYA || coll.layer == ConstantSet.LAYER_PLAYB)
            {
                if (this._isCollision || this._isTrigger)
                {
                    if (this as WeaponBullet)
                    {
                        this.DestroySelf();
                    }
                    return;
                }
                this.Target(collision.transform, coll, collPoint);
                this.SetTrailEmit(false);
            }
            else
            {
                if (this as WeaponBullet)
                {
                    this.DestroySelf();
                }
                return;
            }
        }
    }

    public virtual bool CantTargetObj()
    {
        return false;
    }
    /// <summary>
    /// 打击对象
    /// </summary>
    /// <param name="collision"></param>
    virtual protected void Target(Transform collision,GameObject coll,Vector3 hitPoint)
    {
        // Applies a blade hit on a player collider; the collider's tag picks the hurt part and
        // crit ratio. A dead or missing owner, or CantTargetObj, cancels the hit.
        if (this._player == null || this._player.objS == ObjState.STATE_DEAD)
        {
            return;
        }
        if (CantTargetObj())
        {
            return;
        }
        this._isCollision = true;
        this.SetTrailEmit(false);
        try
        {
            Transform tranParent = collision.transform;
            BasePlayer hitPlayer = tranParent.GetComponentInParent<BasePlayer>();
            HurtPart injuryPart = HurtPart.HURT_NULL;
            int Ratio = 0;
            if (coll.CompareTag("head"))
            {
                injuryPart = HurtPart.HURT_HEAD;
                Ratio= hitPlayer._prop.headCrit;
            }
            else if (coll.CompareTag("body"))
            {
                injuryPart = HurtPart.HURT_BODY;
                Ratio = hitPlayer._prop.bodyCrit;
            }
            else if (coll.CompareTag("leg"))
            {
                injuryPart = HurtPart.HURT_LEG;
                Ratio = hitPlayer._prop.legCrit;
            }
            else if (coll.CompareTag("musicSound"))
            {
                // A musicSound collider deflects the weapon. Its velocity is reversed and one of
                // three 70-unit impulses is added, its sign flipped unless the hit player is AI.
                // The dwarf's speaker effect restarts by toggling, and the combo resets. The
                // weapon flies on with _isCollision already set.
                int index = UnityEngine.Random.Range(0, 3);
                this._rigidBody.velocity *= -1;
                int modulus = -1;
				if (hitPlayer.isAi) {
					modulus = 1;
				}
				PlayerDwarf dwarf = coll.GetComponentInParent<PlayerDwarf>();
				if(dwarf != null)
				{ 
					dwarf._speakerEff.SetActive(false);	
					dwarf._speakerEff.SetActive(true);	
				}
                if (index == 0)
                {
                    this._rigidBody.AddForce(modulus * this.transform.up  * 70, ForceMode.Impulse);
                }      
                if (index == 1)
                {
					this._rigidBody.AddForce(modulus * Vector3.left * 70, ForceMode.Impulse);
				}                  
				if (index == 2)
                {
					this._rigidBody.AddForce(modulus * (Vector3.left * 2 - this.transform.up) * 70, ForceMode.Impulse);
				}
				if (this._player != null && this.CanSendMessage(false))
				{ 
					this._player.ResetCombo(true, false);
				}				
				return;
            }

            // Set past the setter: a hit is no miss, since _hurtPlayer is only known after
            // BeAttacked; a swallowed weapon below counts as one.
            this._selfState = KnifeState.STATE_STOP;//停止飞行.
            this._rigidBody.isKinematic = true;
            this._isTrigger = true;
            int layer = ConstantSet.LAYER_PLAYB;
            if (this._player.isAi)
            {
                layer = ConstantSet.LAYER_PLAYA;
            } 
            int layerMask = 1 << layer;	
            // The hit player's target point moves to the hit point and is parented to the struck
            // collider. The weapon then follows it at the current offset through Update, so it
            // stays stuck as that body part moves.
            if(hitPlayer._targetPoint != null )
            {
                hitPlayer._targetPoint.position = hitPoint;
                hitPlayer._targetPoint.rotation = this.transform.rotation;
				hitPlayer._targetPoint.SetParent(tranParent);
                this._attachObj = hitPlayer._targetPoint;
                this._attachDelta = this.transform.position - hitPoint;
			}
            // A piranha that is not already eating swallows a head hit. The weapon shrinks to 0.7
            // over 0.2 s, and no damage is dealt.
            if (injuryPart == HurtPart.HURT_HEAD && hitPlayer as PlayerPiranha && !hitPlayer._animTor.GetBool("isEat"))
            {
                this.transform.DOScale(0.7f, 0.2f);
                hitPlayer.SetState(ObjState.STATE_EATWEAPON);
                this._state = KnifeState.STATE_STOP;
                
				if (this._player != null && this.CanSendMessage(false))
				{ 
					this._player.ResetCombo(true, false);
				}
                return;
            }
            if (injuryPart == HurtPart.HURT_HEAD) {
                GameManager.S.AddHeadShot(1);
            } 

			// Bullets add nothing to the combo, but the gold check below still runs for them.
			bool isCombo = false;
			if (!(this as WeaponBullet))
			{
				isCombo = this._player.AddCombo();
			} 
			if (this._player.GetPlayerComboLogic())
			{
				_player.SetGoldProperty(true);
			} 
            if (hitPlayer._followerObj != null && hitPlayer._targetPoint != null) {
                hitPlayer._followerObj.SetFollowNow(hitPlayer._targetPoint, Vector3.zero);
                if (hitPlayer._hurtEffPart != null)
                {
                    hitPlayer._hurtEffPart.SetActive(false);
                    hitPlayer._hurtEffPart.SetActive(true); 
                }
                if (hitPlayer._bloodEffPart != null)
                {
                    hitPlayer._bloodEffPart.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(-30, 30));
                    hitPlayer._bloodEffPart.SetActive(false);
                    hitPlayer._bloodEffPart.SetActive(true); 
                }
            }
            // A gold weapon thrown by a human scatters coins at the target point. Each coin adds 5
            // to the owner's coins, so 3 coins add 15.
            if (this._isGold && hitPlayer._targetPoint != null)
            {
                if (!this._player.isAi)
                {
                    int num = DecorateManager.BombCoin(hitPlayer._targetPoint.position);
                    this._player._selfProp.curCoins += num * 5;
                    GameManager.S.AddComboGolds(num);
                } 
            } 
            this._player.PlayAttackAudio(); 
			hitPlayer.BeAttacked(injuryPart, this, hitPoint, HurtPart.HURT_NULL);            
			this._hurtPlayer = hitPlayer; 
			if (!this._player.isAi && isCombo)
			{
                BasePlayer ComboPlayer = this._player;
                if (ComboPlayer as PlayerBird)
                {
                    PlayerBird birdSelf = (PlayerBird)ComboPlayer;
                    if (birdSelf._isChild == true)
                    {
                        ComboPlayer = birdSelf._parent;
                    }
                }
                EventManager.S.dispatchEvent("combo", ComboPlayer.ComboNum.ToString(),hitPlayer);
                
			}
		} catch(System.Exception e) {
			// Any exception during the hit is logged with the weapon name, not rethrown.
			Debugger.Debuger._e("刀刃攻击err_:" + this.name + "    " + e.ToString());
		}
	}
    /// <summary>
    /// 碰到墙体和装饰物会回弹
    /// </summary>
    /// <param name="collision">Collision.</param>
    virtual protected void TargetHitBack(Collision collision)
    {
        // Non-blade contacts are handled by the coroutine, so it can wait for the end of the
        // frame.
        StartCoroutine(ColliderLogic(collision));
    }
    protected virtual void TargetHitHilt(Collision collision)
    {
        StartCoroutine(ColliderLogic(collision));
    }

    /// <summary>
    /// Acts only on a weapon that is flying in STATE_MOVING and not attached.
    /// </summary>
    virtual protected IEnumerator ColliderLogic(Collision collision)
    {
        if (collision == null || collision.gameObject == null || this._attachObj != null)
        {
            yield break;
        }
        if (this._state != KnifeState.STATE_MOVING)
        {
            yield break;
        }
        this.SetTrailEmit(false);
        GameObject coll = collision.gameObject;
        // A wall is always a miss: the combo resets and the weapon is removed at once, even after
        // an earlier contact.
        if (coll.layer == ConstantSet.LAYER_WALL)
        {
            if (this._player != null && this.CanSendMessage(false))
            { 
                this._player.ResetCombo(true, false);
            }
            this.DestroySelf(); 
            yield break;
        }
        if (_isTrigger || _isCollision)
            yield break;
        if (coll.layer == ConstantSet.LAYER_GROUND || coll.layer == ConstantSet.LAYER_PLAYA || coll.layer == ConstantSet.LAYER_PLAYB)
        {
            if (coll.layer == ConstantSet.LAYER_PLAYA || coll.layer == ConstantSet.LAYER_PLAYB)
            {
                // Waits to the end of the frame so a blade contact from the same physics step can
                // stick the weapon first. If it did, this contact is dropped.
                yield return new WaitForEndOfFrame();
                if (this._isTrigger)
                    yield break;
                if (coll.CompareTag("head"))
                {
                    BasePlayer hitPlayer = collision.transform.GetComponentInParent<BasePlayer>();
                    // A piranha that is not eating swallows the weapon here as well. It is pinned
                    // at its current position and counts as a miss.
                    if (hitPlayer as PlayerPiranha && !hitPlayer._animTor.GetBool("isEat"))
                    {

                        this._state = KnifeState.STATE_STOP;//停止飞行.
                        this._rigidBody.isKinematic = true;
                        this._isCollision = true;
                        hitPlayer._targetPoint.position = this.transform.position;
                        hitPlayer._targetPoint.rotation = this.transform.rotation;
                        hitPlayer._targetPoint.SetParent(coll.transform);
                        this._attachObj = hitPlayer._targetPoint;
                        this.transform.DOScale(0.7f, 0.2f);
                        hitPlayer.SetState(ObjState.STATE_EATWEAPON);
						if (this._player != null && this.CanSendMessage(false))
						{ 
							this._player.ResetCombo(true, false);
						}
                        yield break;
                    }
                }
            }
            if (!_isTrigger && !_isCollision)
            {
                this._player.PlayGroundAudio();
                EventManager.S.dispatchEvent("flip", string.Empty, collision.contacts[0].point);
                PlayerTumbler holder = coll.GetComponentInParent<PlayerTumbler>();
                if (holder != null)
                {
                    holder.TumnlerMove(true);
                }
            }
            else
            {
                // Reached only when another contact set _isCollision during the end-of-frame wait.
                // The weapon then slows to a third of its speed.
                this._rigidBody.velocity /= 3;
            }

            this._isCollision = true;
            // Either way the combo resets and the weapon is removed 0.8 s later. A weapon still
            // moving at speed 1 or more first loses two thirds of its speed and spin.
            if (_rigidBody.velocity.magnitude < 1)
            {
                if (this._player != null && this.CanSendMessage(false))
                { 
                    this._player.ResetCombo(true, false);
                }
                Invoke("DestroySelf", 0.8f);
            }
            else
            {
                this._rigidBody.angularVelocity /= 3;
                this._rigidBody.velocity /= 3;
                if (this._player != null && this.CanSendMessage(false))
                { 
                    this._player.ResetCombo(true, false);
                }
                Invoke("DestroySelf", 0.8f);
            }
            yield break;
        }
        yield return null;
    }

	/// <summary>
	/// Raises the material's _ColorRange to 10 over 0.2 s, then back to 1 over 0.2 s.
	/// sharedMaterial is used, so any renderer sharing that material flashes too.
	/// </summary>
	public virtual void ChangeWhiteShader()
    { 
        if (this.artbody != null)
        {
            DOTween.To(()=> { return this.artbody.GetComponent<Renderer>().sharedMaterial.GetFloat("_ColorRange"); }, v => { this.artbody.GetComponent<Renderer>().sharedMaterial.SetFloat("_ColorRange", v); }, 10f, 0.2f).OnComplete(() =>
            {
				DOTween.To(()=> { return this.artbody.GetComponent<Renderer>().sharedMaterial.GetFloat("_ColorRange"); }, v => { this.artbody.GetComponent<Renderer>().sharedMaterial.SetFloat("_ColorRange", v); }, 1f, 0.2f);
            });
        }
	}
	
	private void startShock ()
	{
		maxShockNum = 12;
		shocking();
	}

	/// <summary>
	/// Each step flips the tilt, shrinks it by 0.8 and tweens local x rotation to it in 0.08 s: 12
	/// becomes -9.6, then 7.68, -6.144 and so on. After 15 steps, about 1.2 s, the amplitude is
	/// about 0.42, below 0.5. The stop event is then sent, and the object is destroyed directly
	/// instead of through DestroySelf.
	/// </summary>
	private void shocking ()
	{
		if (Mathf.Abs(maxShockNum) > 0.5f)
		{
			maxShockNum *= -0.8f;
			transform.DOLocalRotate(new Vector3(maxShockNum, transform.localEulerAngles.y, transform.localEulerAngles.z), 0.08f, RotateMode.Fast).OnComplete(() => {
				shocking();
			});
		}
		else
		{
			EventManager.S.dispatchEvent("KEY_DIANJU_KNIFE_STOP_SHOCK", null);
			GameObject.Destroy(this.gameObject);
		}
	}
}
