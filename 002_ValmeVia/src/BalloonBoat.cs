/*
 * Boat that follows KEY_BALLOON_POS_CHANGE events. When the event's string, parsed as a bool,
 * equals isAI, it tweens its local X to the float payload over 0.2 seconds.
 */
using UnityEngine;
using DG.Tweening;

public class BalloonBoat : MonoBehaviour {

	public bool isAI;
	// Use this for initialization
    public void Start () {
		EventManager.S.addEventListener("KEY_BALLOON_POS_CHANGE",MovePos);
	}

	private void MovePos(string isAi,object cusObj = null){
		if(bool.Parse(isAi) == isAI) {
			float posX = (float)cusObj;
			// Killing the running tween lets the newest target win.
			transform.DOKill(false);
			transform.DOLocalMoveX(posX,0.2f).OnComplete(()=>{
				transform.DOKill(false);
			});
		}
	}

	public void moveTo(float _x){
		
	}

	private void OnDestroy() {
		EventManager.S.removeEventListener("KEY_BALLOON_POS_CHANGE",MovePos);
	}
}
