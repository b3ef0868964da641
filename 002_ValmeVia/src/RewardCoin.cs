/*
 * Shows a coin count as "x" plus the number. SetCoffCount scrolls the shown number from count to
 * count × coff over 1s under the key "RewardCoin", and OnDisable stops that scroll.
 */
using UnityEngine;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework;
using UnityEngine.UI;
using LitJson;

public class RewardCoin : MonoBehaviour {

	[SerializeField]
	private Text numTxt;

	private int count;

	public void SetCoin(int num)
	{
		this.numTxt.text = "x" + num;
		this.count = num;
	}

	public void SetCoffCount(int coff,System.Action<float> onFinish)
	{
		// Example: with count 100 and coff 2, the text scrolls from 100 to 200; the count field
		// itself stays 100.
		GameTools.S.StartNumberScroll_Time("RewardCoin",count,count * coff,1f,0.05f,(float value)=>{
			this.numTxt.text = "x" + value;
		},onFinish);
	}

	void OnDisable()
	{
		GameTools.S.EndNumberScroll("RewardCoin");
	}
}
