/*
 * Sets up the YiJie screen, where pressing the Gyt button only shows an alert that this world is
 * still being built.
 */
using UnityEngine;
using UnityEngine.UI; 

//元界
public class YiJieVC : MonoBehaviour
{
	void Start()
	{
		RefreshView();
		AddAction();
	}

	private void AddAction()
	{
		transform.Find("Content/Gyt").GetComponent<Button>().onClick.AddListener(() =>
		{
			AlertUtil.Show(transform, "光音天世界", "此世界通道正在建设当中，敬请期待！");
		});
	}

	void RefreshView()
	{ 
	} 
}
