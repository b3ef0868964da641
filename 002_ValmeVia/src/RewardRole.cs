/*
 * Shows a role reward. SetRole loads the prefab path from the role's PlayerProperty under
 * roleParentTrans, resets its local transform and shows "x" plus the count. SetCoffCount scrolls
 * that number to count × coff. The scroll key includes roleId, for example "RewardRole 5", so
 * several role displays scroll independently, and OnDisable stops only its own.
 */
using UnityEngine;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework;
using UnityEngine.UI;
using LitJson;

public class RewardRole : MonoBehaviour {

	[SerializeField]
	private Transform roleParentTrans;

	[SerializeField]
	private Text numTxt;

	private int roleId;
	private int count;

	public void SetRole(int id, int num)
	{
		PlayerProperty p = DataManager._playerPropertyList[id];
		GameObject player = GameObject.Instantiate(Resources.Load(p.prefabPath),roleParentTrans) as GameObject;
		player.transform.localPosition = Vector3.zero;
		player.transform.localEulerAngles = Vector3.zero;
		player.transform.localScale = Vector3.one;

		numTxt.text = "x" + num;

		this.roleId = id;
		this.count = num;
	}

	public void SetCoffCount(int coff,System.Action<float> onFinish)
	{
		GameTools.S.StartNumberScroll_Time("RewardRole " + roleId,count,count * coff,1f,0.05f,(float value)=>{
			this.numTxt.text = "x" + value;
		},onFinish);
	}

	void OnDisable()
	{
		GameTools.S.EndNumberScroll("RewardRole " + roleId);
	}
}
