/*
 * Moving target that knives hit to push DianJuMove. Each hit through getScore stops its tween,
 * scores by how far from its local Y centre the knife struck, rerolls its up and down heights, and
 * dispatches a crit event. On KEY_DIANJU_KNIFE_STOP_SHOCK it moves once toward the far band, or
 * after four hits it bounces up and down without end. rampageTime turns on its death effect and
 * sound.
 */
using UnityEngine;
using DG.Tweening;
using ValmeVia.Framework.PropertySet;

public class DianJuFly : MonoBehaviour {

	private bool autoMove;
	private int totalHitNum = 4;
	private float upY;
	private float downY;
	private float centerY = 13.5f;
	private int[] scores = new int[]{5,3,1};
	public int score;
	public DianJuMove dianjuMove;
	public GameObject hit_effect;
	public GameObject death_effect;
	private int deathtime = 30;
	void Start () {
		EventManager.S.addEventListener("KEY_DIANJU_KNIFE_STOP_SHOCK",startMove);
		EventManager.S.addEventListener("rampageTime",InDeathTime);
	}

	private void InDeathTime(string str, object obj){
		death_effect.gameObject.SetActive(true);
		AudioManager.S.PlayAudio("audio_fire",0);
	}
	
	private void startMove(string str, object obj){
		
		if(autoMove){
			// Below centerY it heads up first. The OnComplete callbacks of StartMoveUp and
			// StartMoveDown then call each other, so the loop runs until a DOKill.
			if(transform.localPosition.y < centerY){
				StartMoveUp();
			}else{
				StartMoveDown();
			}
		}else{
			if(transform.localPosition.y < centerY){
				transform.DOLocalMoveY(upY,2f);
			}else{
				transform.DOLocalMoveY(downY,2f);
			}
		}
	}
	
	private void StartMoveUp(){
		transform.DOKill(false);
		transform.DOLocalMoveY(upY,2f).SetEase(Ease.InOutSine).OnComplete(()=>{
			StartMoveDown();
		});
	}
	
	private void StartMoveDown(){
		transform.DOKill(false);
		transform.DOLocalMoveY(downY,2f).SetEase(Ease.InOutSine).OnComplete(()=>{
			StartMoveUp();
		});
	}

	public void dupEffect (Vector3 pos,int dir) {
		GameObject obj = Instantiate<GameObject>(hit_effect);
		obj.transform.parent = transform;
		obj.transform.localPosition = pos;
		obj.transform.localScale = new Vector3(dir,1,1);
		obj.gameObject.SetActive(true);
		Destroy (obj, 2);
	}
	public void getScore(int dir, int score, Vector3 collPoint){
		Vector3 pos = transform.InverseTransformPoint(collPoint);
		dupEffect(pos, dir);
		// Band index: a local |y| below 1 gives 0 (5 points, crit), below 2 gives 1 (3 points),
		// and anything farther gives 2 (1 point).
		int colloc = (int)Mathf.Abs(pos.y);
		if(colloc > 2){
			colloc = 2;
		}
		transform.DOKill(false);
		totalHitNum --;
		if(totalHitNum == 0){
			autoMove = true;
		}
		upY = Random.Range(15f,17f);
		downY = Random.Range(10f,12f);
		int rampageMul = GameManager.S._leftTime <= GameManager.S.TIME_RAMPAGE ? 2 : 1;
		// Uses the score argument, whose sign sets the push direction. For example, band 1 during
		// rampage with score -1 gives -6, which moves DianJuMove left and shows 6 in the crit
		// popup.
		int value = scores[colloc] * rampageMul * score;
		dianjuMove.changeScore(value);
		Vector3 scorePos = Camera.main.WorldToScreenPoint(collPoint) * GameManager.S.ScreenScale;
		BloodStruct bstruct = new BloodStruct(colloc == 0, Mathf.Abs(value),scorePos);
		EventManager.S.dispatchEvent("crit",null,bstruct);
	}

	private void OnDestroy() {
		EventManager.S.removeEventListener("KEY_DIANJU_KNIFE_STOP_SHOCK",startMove);
		EventManager.S.removeEventListener("rampageTime",InDeathTime);
	}
}
