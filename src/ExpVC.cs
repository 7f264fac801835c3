/*
 * Shows experience on the attached Slider and its child Text, either as exp/expMax progress or, at
 * the cap, a full bar with a message.
 */
using UnityEngine;
using UnityEngine.UI;

class ExpVC :MonoBehaviour
{
	public void Refresh(string name, int exp, int expMax)
	{
		transform.GetComponent<Slider>().value = (float)exp / (float)expMax;

		Text text = transform.Find("Text").GetComponent<Text>();
		text.text = (name != "" ? name + "：" : "");
		text.text += string.Format("{0}/{1}", exp, expMax);
	}
	
	/// <summary>
	/// 经验达到上限
	/// </summary>
	public void Limit(string desc)
	{
		transform.GetComponent<Slider>().value = 1;
		transform.Find("Text").GetComponent<Text>().text = desc;
	}
}
