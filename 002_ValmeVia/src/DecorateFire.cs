/*
 * Burn effect tied to one BasePlayer that deals damage over time until its timer runs out, the
 * target dies or a win ends it. Update calls DecreaceHP every frame, but _secondDown lets a hit
 * through only once per second, and ChangeToNextSecond clears it one second later. Each hit
 * subtracts HP and dispatches a "crit" event that carries a BloodStruct at the effect's screen
 * position.
 */
using UnityEngine;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework.PropertySet;

public class DecorateFire : MonoBehaviour {
	
	BasePlayer _attach;
	public System.Action<Transform> _DespawnAct;
	int weaponDmg;
	bool _secondDown = false;

	void Update () {
		DecreaceHP(weaponDmg, true);
	}

	public virtual void DecreaceHP(int dmg, bool isPercent)
	{
		if (_secondDown)
			return;

		if (_attach == null || _attach._selfProp.curHp <= 0) return;

		if(_attach.objS == ObjState.STATE_WIN || _attach.objS == ObjState.STATE_WINCIRCLE)
		{
			SetRecircle ();
			return;
		}
		_secondDown = true;
		int res = dmg;
		
		if (res < 1) res = 1;
		
		_attach.AddHP (-res);
		bool isCrit = false;	
		
		Vector3 ScreenPos = Camera.main.WorldToScreenPoint (transform.position) * GameManager.S.ScreenScale + Vector3.up * (8);
		BloodStruct bs = new BloodStruct (isCrit, res, ScreenPos);
		
		
		EventManager.S.dispatchEvent ("crit", null, bs);

		
		Invoke("ChangeToNextSecond",1);
		
		if (_attach.IsDead ()) {
			_attach.SetState (ObjState.STATE_DEAD);
			SetRecircle();
		}
		
	}
	
	void ChangeToNextSecond()
	{
		_secondDown= false;
	}

	public void SetRecircle(){
		// A fire ended by a death or a win drops its fireTime timer, which would end it again.
		CancelInvoke("SetRecircle");
		gameObject.SetActive(false);
		_attach._fireEff = null;
		if(_DespawnAct!=null)
			_DespawnAct(this.transform);
	}

	public void Reset(Vector3 pos,float fireTime,int weapondmg,BasePlayer attach){
		// This is a tenth of weapon damage, truncated: 25 gives 2, and anything under 10 gives 0,
		// which DecreaceHP raises to 1.
		weaponDmg = (int)(weapondmg*0.1f);
		transform.position=pos;
		gameObject.SetActive(true);

		CancelInvoke ("SetRecircle");
		Invoke("SetRecircle",fireTime);
		_attach = attach;
	}

}
