/*
 * Bridges the game and native Android code. Requests go out as JSON strings with a "Type" field
 * through a static Java JsonMessage method, and native replies come back into RcvJson with the
 * same Type values. Purchase and ad events are also logged through OnlineModel. Init must run
 * first, since callers use Shared.
 */
using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using UnityEngine;

//平台数据类，与原生互通
public class PlatformModel
{
	public static PlatformModel Shared;

	public static void Init()
	{
		Shared = new PlatformModel();
		Shared.InitPurchase();
	}

	//初始化购买
	public void InitPurchase()
	{
		JObject json = new JObject();
		json["Type"] = "InitPurchase";
		try
		{
			// Only this request catches a failed native call; the other senders let it reach the
			// caller.
			JsonMessage(json.ToString());
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
		}
	}

	//开始支付
	public void Purchase(string purchaseId, string desc)
	{
		JObject json = new JObject();
		json["Type"] = "Purchase";
		json["Id"] = purchaseId;
		JsonMessage(json.ToString());
		// Logs the start, then at once posts a failed Purchase notification and logs the end,
		// without waiting for a native reply.
		OnlineModel.SavePurchase(purchaseId, "开始支付！" + desc);
		//尚未开放支付功能
		Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.Purchase, purchaseId, false, 0, "安卓版本尚未开放支付功能！");
		OnlineModel.SavePurchase(purchaseId, "支付结束！false 安卓版本尚未开放支付功能！");
	}

	//显示广告
	public void ShowAd(string id)
	{
		JObject json = new JObject();
		json["Type"] = "ShowAd";
		json["Id"] = id;
		JsonMessage(json.ToString());
		OnlineModel.WatchTV("开始观看广告！");
	}

	//App评价
	public void Appraise()
	{
		JObject json = new JObject();
		json["Type"] = "Appraise";
		JsonMessage(json.ToString());
		OnlineModel.WatchTV("开始评价！");
		//尚未支持
		AlertUtil.Show(MapVC.shared.transform, "五星好评", "安卓版本尚未支持此功能！");
	}

	private void JsonMessage(string json)
	{
		AndroidJavaClass jo = new AndroidJavaClass("com.valterel.SuperFuture.PlatformManager");
		jo.CallStatic("JsonMessage", json);
	}

	/// <summary>
	/// Handles native replies by Type and ignores unknown types. A missing field makes its cast
	/// throw.
	/// </summary>
	public void RcvJson(string json)
	{
		Debug.Log("[MsgFrom ios]" + json);
		JObject jsonObj = (JObject)JsonConvert.DeserializeObject(json);
		string type = (string)jsonObj["Type"];
		if (type == "InitPurchase")
		{
			bool result = (bool)jsonObj["Result"]; //是否初始化成功
			Debug.Log(string.Format("{0} {1}", type, result));
		}
		else if (type == "Purchase")
		{
			string id = (string)jsonObj["Id"];
			bool result = (bool)jsonObj["Result"];
			// A purchase result is both posted as a notification and logged to the "Purchase"
			// table.
			int code = (int)jsonObj["Code"];
			string msg = (string)jsonObj["Msg"];
			Debug.Log(string.Format("{0} {1} {2} {3} {4}", type, id, result, code, msg));
			Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.Purchase, id, result, code, msg);
			OnlineModel.SavePurchase(id, string.Format("支付结束！{0} {1} {2}", result, code, msg));
		}
		else if (type == "ShowAd")
		{
			bool result = (bool)jsonObj["Result"];
			string msg = (string)jsonObj["Msg"];
			string id = (string)jsonObj["Id"];
			Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.WatchTV, result, msg, id);
			OnlineModel.WatchTV(string.Format("观看广告结束！{0}-{1}-{2}", id, result, msg));
		}
		else if (type == "Appraise")
		{
			bool result = (bool)jsonObj["Result"];
			string msg = (string)jsonObj["Msg"];
			if (result)
			{
				//只获取一次礼物
				if (GameData.Shared.lastAppraiseVersion == Application.version)
				{
					//不发放礼物
					AlertUtil.Show(MapVC.shared.transform, "五星好评", msg);
				}
				else
				{
					GameData.Shared.lastAppraiseVersion = Application.version;
					RewardVC vc = RewardVC.Create(MapVC.shared.transform, "五星好评", msg);
					vc.audioName = "Task";
					var product = Singleton<DataManager>.Shared.CreateProduct("Gold", 1, 100);
					vc.Add(product);
					GameData.Shared.hero.bag.Add(product);
					GameData.Save();
				}
			}
			else
			{
				AlertUtil.Show(MapVC.shared.transform, "五星好评", msg);
			}
			// Every appraisal reply, rewarded or not, is logged through WatchTV.
			OnlineModel.WatchTV(string.Format("评价结束！{0} {1}", result, msg));
		}
	}
}
