/*
 * Plays the box-opening screen. When the box event arrives, ShowBox loads a box prefab picked by
 * the event's boxId, moves the shared effect onto it and starts the open animation. When the open
 * finishes, the effect goes back under boxTrans and the box is hidden. FadeBg then cross-fades the
 * two backgrounds, and Close destroys the box and calls the box's onBack. OnEnable resets both
 * backgrounds, so each showing starts with an opaque main background and a hidden reward
 * background.
 */
using ValmeVia.Framework.EnumSet;
using UnityEngine;
using ValmeVia.Framework.PropertySet;
using DG.Tweening;
using ValmeVia.Framework;
using UnityEngine.UI;

public class BoxCtrl : MonoBehaviour {

	[SerializeField]
	private Image rewardBgImg;

	[SerializeField]
	private Image bgImg;

	[SerializeField]
	private Transform boxTrans;

	[SerializeField]
	private GameObject boxEffect;

	private ServerBox serverBox;
	private RewardBox rewardBox;

	// Use this for initialization;
	void Awake()
	{
		// The listener is added in Awake and removed in OnDestroy, so box events are still
		// received while this object is disabled.
		EventManager.S.addEventListener(EventListenType.box.ToString(), ShowBox);
	}

	void OnEnable()
	{
		bgImg.color = Color.white;
		rewardBgImg.color = new Color(1f,1f,1f,0f);
	}

	void ShowBox(string str, object obj)
	{
		serverBox = obj as ServerBox;
		// The prefab path comes from boxId; for example, boxId 3 loads "Prefabs/RewardBoxes/box_3"
		// and instantiates it under boxTrans.
		GameObject box = GameObject.Instantiate(Resources.Load("Prefabs/RewardBoxes/box_" + serverBox.boxId),boxTrans) as GameObject;
		rewardBox = box.GetComponent<RewardBox>();

		// The effect becomes a child of the box with a local identity transform, so it follows the
		// box through the open animation.
		boxEffect.transform.SetParent(rewardBox.transform);
		boxEffect.transform.localPosition = Vector3.zero;
		boxEffect.transform.localEulerAngles = Vector3.zero;
		boxEffect.transform.localScale = Vector3.one;
		boxEffect.SetActive(true);

		rewardBox.PlayOpen(()=>{
			// The effect is moved back out before the box is hidden and destroyed, so Close's
			// Destroy does not take the effect with it.
			boxEffect.transform.SetParent(boxTrans);
			rewardBox.gameObject.SetActive(false);
			FadeBg();
		});
	}

	void FadeBg()
	{
		Sequence seq = DOTween.Sequence();

		// Timeline: wait 0.8s, then fade the main background out over 0.7s while the reward
		// background fades in over the first 0.2s of that; Close runs at 1.5s.
		seq.AppendInterval(0.8f);
		seq.Append(bgImg.DOFade(0f,0.7f));
		seq.Join(rewardBgImg.DOFade(1f,0.2f));
		seq.AppendCallback(Close);
	}

	void Close()
	{
		Destroy(rewardBox.gameObject);
		rewardBox = null;
		
		if (serverBox.onBack != null)
		{
			serverBox.onBack();
		}
	}

	void OnDisable()
	{
		boxEffect.SetActive(false);
	}

	void OnDestroy()
	{
		EventManager.S.removeEventListener(EventListenType.box.ToString(), ShowBox);
	}
}
