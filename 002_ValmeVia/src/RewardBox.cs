/*
 * Drives a reward box's Animator through the idle, pause, fall, open and click triggers. PlayFall,
 * PlayOpen and PlayClick store their callbacks before setting the trigger. FallGround, FinishFall,
 * FinishOpen and FinishClick each run their stored callback at most once and then clear it.
 */
using UnityEngine;

public class RewardBox :  MonoBehaviour  {

	[SerializeField]
	private Animator animator;
	private Transform boneTrans;
	private int boxId;

	private System.Action fallGround;
	private System.Action finishFall;
	private System.Action finishOpen;
	private System.Action finishClick;
	// Use this for initialization;
	void Awake () {
		if (animator == null)
		{
			this.animator = this.GetComponent<Animator>();
		}

		// Takes the last child as the bone whose x scale GetScaleMulti reports, so the prefab
		// needs at least one child.
		boneTrans = transform.GetChild(transform.childCount-1);
	}

	public void SetBoxId(int id) {
		this.boxId = id;
	}

	public int GetBoxId() {
		return this.boxId;
	}

	public void PlayIdle()
	{
		animator.SetTrigger("idle");
	}

	public void PlayPause()
	{
		animator.SetTrigger("pause");
	}

	public void PlayFall(System.Action _fallGround,System.Action _finishFall)
	{
		// Calling again before the stored callbacks run replaces them.
		fallGround = _fallGround;
		finishFall = _finishFall;
		animator.SetTrigger("fall");
	}

	public void PlayOpen(System.Action _finishOpen)
	{
		finishOpen = _finishOpen;
		// The opening sound starts with no delay, on the same call that sets the open trigger.
		AudioManager.S.PlayAudio("audio_open_box",0f);
		animator.SetTrigger("open");
	}

	public void PlayClick(System.Action _finishClick = null)
	{
		finishClick = _finishClick;
		animator.SetTrigger("click");
	}

	public float GetScaleMulti()
	{
		// Only the x component of the bone's local scale is read, as a single scale factor.
		return boneTrans.localScale.x;
	}

	void FallGround()
	{
		if (fallGround != null)
		{
			// The callback is cleared after it runs, so a second firing of the same step does
			// nothing.
			fallGround();
			fallGround = null;
		}
	}

	void FinishFall()
	{
		if (finishFall != null)
		{
			finishFall();
			finishFall = null;
		}
	}

	void FinishOpen()
	{
		if (finishOpen != null)
		{
			finishOpen();
			finishOpen = null;
		}
	}

	void FinishClick()
	{
		if (finishClick != null)
		{
			finishClick();
			finishClick = null;
		}
	}


}
