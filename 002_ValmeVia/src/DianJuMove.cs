/*
 * Sliding hazard pushed left or right by accumulated hit scores. changeScore adds to score, clamps
 * the position to ±24, records the side in ConfigManager.dianjuSide, toggles the max- or
 * safe-distance event and the fire effect, then tweens there. Update spins the child and shows or
 * hides a second camera when X crosses 0. Its trigger tells players when it reaches or leaves
 * them.
 */
using UnityEngine;
using DG.Tweening;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework;

public class DianJuMove : MonoBehaviour {
	public int score;
	public float dis;
	public Transform dianju_tra;
	private int maxDis = 24;
	private Vector3 hitPos;
    private bool showSecCam;
    private bool isHit;
    public Transform fireEff;
	void Start () {
        ConfigManager.dianjuSide = 0;
		dianju_tra = transform.Find("dianju");
    }
	public void changeScore(int num){
		score += num;
		// score is clamped together with dis, so pushes past an edge are lost. At 20, +10 gives
		// 24, and a later -5 then gives 19.
		dis = score;
		if(dis >0 ){
			if(dis >= maxDis){
				dis = maxDis;
				score = maxDis;
                ConfigManager.dianjuSide = 1;
                EventManager.S.dispatchEvent("KEY_DIANJU_MAX_DISTANCE","right");
                fireEff.gameObject.SetActive(true);
            }else{
                ConfigManager.dianjuSide = 0;
                EventManager.S.dispatchEvent("KEY_DIANJU_SAFE_DISTANCE","right");
                fireEff.gameObject.SetActive(false);
            }
		}else{
			if(dis <= -maxDis){
				dis = -maxDis;
				score = -maxDis;
                ConfigManager.dianjuSide = -1;
                EventManager.S.dispatchEvent("KEY_DIANJU_MAX_DISTANCE","left");
                fireEff.gameObject.SetActive(true);
            }else{
                ConfigManager.dianjuSide = 0;
                EventManager.S.dispatchEvent("KEY_DIANJU_SAFE_DISTANCE","left");
                fireEff.gameObject.SetActive(false);
            }
		}
		Move();
	}

    private void Move(){
		// Speed is fixed at 2 units per second, so moving from X 0 to 6 takes 3 seconds. No tween
		// is started when it is already there.
		float time = Mathf.Abs(transform.localPosition.x - dis)/2;
		if(time > 0){
			transform.DOKill(false);
			transform.DOLocalMoveX(dis,time);
		}
    }

    void Update () {
        dianju_tra.localEulerAngles -= Vector3.back * Time.deltaTime * 400;
        // showSecCam makes each show or hide event fire once per crossing of X = 0, and at exactly
        // 0 nothing changes.
        if (!showSecCam){
            if (transform.localPosition.x > 0){
                showSecCam = true;
                EventManager.S.dispatchEvent("KEY_SHOW_HIDE_SECOND_CAMERA","show");
			}
		}
		if(showSecCam){
            if (transform.localPosition.x < 0){
                showSecCam = false;
                EventManager.S.dispatchEvent("KEY_SHOW_HIDE_SECOND_CAMERA","hide");
            }
        }
    }
    private void OnTriggerEnter(Collider other) {
		if(other.gameObject.layer == ConstantSet.LAYER_PLAYA || other.gameObject.layer == ConstantSet.LAYER_PLAYB)	{
            BasePlayer _player = other.GetComponentInParent<BasePlayer>();
            _player.DianJuComing();
		}
    }
   private void OnTriggerExit(Collider other) {
		if(other.gameObject.layer == ConstantSet.LAYER_PLAYA || other.gameObject.layer == ConstantSet.LAYER_PLAYB)	{
            BasePlayer _player = other.GetComponentInParent<BasePlayer>();
            _player.DianJuLeft();
		}
    }

	private void OnDestroy() {
	}
}
