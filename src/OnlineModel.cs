/*
 * Keeps per-hero timing state for energy regeneration and speed-hack detection, saved to the
 * hero's save folder, and wraps the Parse backend for player records, purchase and ad logs, gifts,
 * version and text lookups, save backups and the server list. Load must run before any instance
 * method, because those all work on Shared. CheckEnergy fetches server time, credits one energy
 * per whole minute since lastSaveTime, then calls Save, which moves lastSaveTime forward. Most
 * static helpers are async void and report through delegates: success or a not-found message, or
 * the exception's message when a call throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Newtonsoft.Json;
using Parse;
using UnityEngine;
using UnityEngine.Networking;

//在线模型类
public class OnlineModel
{
	#region static

	//全局对象
	public static OnlineModel Shared;

	//初始化
	public static void Init(Transform trans)
	{
		// Parse must be set up here before any query, cloud call or save below; Parse log output
		// is routed to LogVC.
		ParseClient.Initialize(new ParseClient.Configuration { ApplicationID = "YOUR_PARSE_APP_ID", ServerURI = "http://parse-server.example:1337/parse/" });
		ParseClient.Log = (msg => { LogVC.Log(msg); });
	}

	//加载
	public static void Load()
	{
		// Both Load and Save pass the hero id from its ninth character on as the last argument, so
		// the two must keep agreeing. An id shorter than eight characters makes Substring throw.
		string json = Singleton<FileUtil>.Shared.LoadText("/Save/" + GameData.Shared.hero.id + "/OnlineModel.json",
		                                                  true, GameData.Shared.hero.id.Substring(8));
		if (json != null && json != "")
		{
			// A null or empty file gives a fresh model, whose DateTime fields are MinValue;
			// CheckEnergy treats that MinValue as "never saved".
			Shared = JsonConvert.DeserializeObject <OnlineModel>(json);
		}
		else
		{
			Shared = new OnlineModel();
		}
	}

	//保存
	public static void Save()
	{
		// The save time is the last fetched server time plus lastRunSeconds. That is how much
		// later the next CheckEnergy counts from.
		Shared.lastSaveTime = Shared.lastServerTime.AddSeconds(Shared.lastRunSeconds);
		string json = JsonConvert.SerializeObject(Shared);
		// SerializeObject returns the text "null" for a null Shared, so that result is logged
		// instead of written.
		if (json != null && json != "null")
		{
			Debug.Log("OnlineModel json is " + json);
			Singleton<FileUtil>.Shared.SaveText("/Save/" + GameData.Shared.hero.id +
				"/OnlineModel.json", json, true, GameData.Shared.hero.id.Substring(8));
		}
		else
		{
			Debug.Log(string.Format("OnlineModel json is {0}{1}", json, json != null));
		}
	}
	#endregion

	/// <summary>
	/// Server time from the latest CheckEnergy; serialized.
	/// </summary>
	public DateTime lastServerTime;
	/// <summary>
	/// Server-based time of the last Save; energy regeneration is measured from here.
	/// </summary>
	public DateTime lastSaveTime;
	public float lastRunSeconds;
	/// <summary>
	/// Baselines for CheckSpeedCheat. Private, so JsonConvert leaves them out and they start empty
	/// after each Load.
	/// </summary>
	private DateTime lastCheckClientTime;
	private float lastCheckLocalTime;

	#region 联网功能

	//一分钟恢复1点体力
	public async void CheckEnergy(CheckDelegate checkDelegate)
	{
		try
		{
			// An exception here, or anywhere below, reaches checkDelegate as (false, message);
			// nothing calls the delegate on success.
			lastServerTime = await GetServerTimeAsync();
			if (lastSaveTime == DateTime.MinValue)
			{
				lastSaveTime = lastServerTime;
			}
			//为了计算最新的运行时间，需要再次计算和上一次保存时间之间运行的秒数
			lastRunSeconds = 0;
			Hero hero = GameData.Shared.hero;
			// Negative energy is clamped to zero before regeneration.
			if (hero.Energy < 0)
			{
				hero.Energy = 0;
			}
			int maxEnergy = GameData.Shared.vip.cur.energyMax;
			if (hero.Energy < maxEnergy)
			{
				// If the save time is later than the server time, elapsedSeconds is not positive and
				// no energy is given or taken.
				double elapsedSeconds = (lastServerTime - lastSaveTime).TotalSeconds;
				if (elapsedSeconds > 0)
				{
					// Whole minutes only, with any leftover seconds dropped. 150 seconds gives 2
					// points. The cast applies to elapsedSeconds before the division.
					int regained = (int) elapsedSeconds / 60;
					// Caps at the VIP maximum. With 8 of 10 energy and 5 minutes elapsed, energy
					// becomes 10, not 13.
					if (hero.Energy + regained > maxEnergy)
					{
						hero.Energy = maxEnergy;
					}
					else
					{
						hero.Energy += regained;
					}
				}
			}
			// Save runs even when energy is already full, so lastSaveTime still moves to the new
			// server time.
			Save();
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
			if (checkDelegate != null)
			{
				checkDelegate(false, ex.Message);
			}
		}
	}

	//从服务器上获取时间
	public static async Task<DateTime> GetServerTimeAsync()
	{
		// Asks the cloud function "getTime" for a timestamp and converts it with TimeUtil; a
		// failure reaches the caller as an exception from the awaited task.
		return TimeUtil.ConvertTimeStampToDateTime(await ParseCloud.CallFunctionAsync<long>("getTime", new Dictionary<string, object>()));
	}

	public delegate void ServerTimeDelegate(DateTime serverTime);

	/// <summary>
	/// Callback form of the same "getTime" call; the delegate runs only when the call succeeds.
	/// </summary>
	public static async void GetServerTimeAsync(ServerTimeDelegate serverTimeDelegate)
	{
		long serverTime = await ParseCloud.CallFunctionAsync<long>("getTime", new Dictionary<string, object>());
		if (serverTimeDelegate != null)
		{
			serverTimeDelegate(TimeUtil.ConvertTimeStampToDateTime(serverTime));
		}
	}

	//检查修改器修改时间
	public void CheckSpeedCheat(CheckDelegate checkDelegate)
	{
		// Compares wall-clock time with GameData's running total. Example: if 100 real seconds
		// pass while the game's counter grows by 115, the gap of 15 exceeds 10 and a speed hack is
		// reported.
		DateTime now = DateTime.Now;
		float localTime = GameData.Shared.totalRunSeconds;
		if (lastCheckClientTime == default(DateTime))
		{
			// The first call after a reset, or after loading, only records the baselines.
			lastCheckClientTime = now;
			lastCheckLocalTime = localTime;
		}
		else
		{
			double clientSeconds = (now - lastCheckClientTime).TotalSeconds;
			float runSeconds = localTime - lastCheckLocalTime;
			LogVC.Log(string.Format("CheckSpeedCheat client {0} run {1} {2}", clientSeconds, runSeconds, runSeconds - clientSeconds));
			if (runSeconds - clientSeconds > 10)
			{
				if (checkDelegate != null)
				{
					checkDelegate(true, "检测到使用了外挂加速程序，请关闭相关外挂程序以防游戏数据混乱并重新进入游戏！");
				}
			}
			else
			{
				// After 600 clean seconds the baselines are cleared, so the next call starts a
				// fresh window.
				if (clientSeconds > 600)
				{ //超过十分钟重置，防止时间转换间隙引起的错误，及时调整
					ResetCheckSpeed();
				}
			}
		}
	}

	//重置检测修改器
	public void ResetCheckSpeed()
	{
		lastCheckClientTime = default(DateTime);
	}
		
	#endregion

	//保存支付信息
	public static async void SavePurchase(string id, string msg)
	{
		// Each call adds a new "Purchase" row holding the hero's state and a message;
		// PlatformModel calls this at the start and end of each purchase.
		ParseObject pObj = new ParseObject("Purchase");
		Hero hero = GameData.Shared.hero;
		pObj["HeroId"] = hero.id;
		pObj["HeroName"] = hero.name;
		pObj["City"] = hero.curStayCity;
		pObj["GoldId"] = id;
		pObj["Gold"] = hero.Gold;
		pObj["Coin"] = hero.Coin;
		pObj["Msg"] = msg;
		await pObj.SaveAsync();
	}

	//看电视观看广告
	public static async void WatchTV(string msg)
	{
		// Adds a new "WatchTV" row per call; PlatformModel also logs appraisal events through
		// this.
		ParseObject pObj = new ParseObject("WatchTV");
		Hero hero = GameData.Shared.hero;
		pObj["HeroId"] = hero.id;
		pObj["HeroName"] = hero.name;
		pObj["City"] = hero.curStayCity;
		pObj["Gold"] = hero.Gold;
		pObj["Coin"] = hero.Coin;
		pObj["Msg"] = msg;
		await pObj.SaveAsync();
	}

	//上传游戏数据
	public static async void UploadGameData(CityModel city)
	{
		Hero hero = GameData.Shared.hero;
		// At most one "GameData" row per hero is used: the first match is updated, otherwise a new
		// one is created.
		ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("GameData")
			.WhereEqualTo("HeroId", hero.id);
		try
		{
			List<ParseObject> pObjs = (await query.FindAsync()).ToList();
			ParseObject pObj = null;
			if (pObjs.Count > 0)
			{
				pObj = pObjs[0];
				//是否需要上传存档
				bool uploadSave = false;
				// An UploadSave flag set on the server requests a backup; the flag is cleared in
				// the same SaveAsync below, so one flag gives one upload.
				pObj.TryGetValue("UploadSave", out uploadSave);
				if (uploadSave)
				{
					pObj["UploadSave"] = false;
					// Not awaited; the backup runs alongside the rest of this upload.
					OnlineModel.UploadGameSave(GameData.Shared);
				}
			}
			else
			{
				pObj = new ParseObject("GameData");
			}
			pObj["DeviceId"] = GameData.DeviceId;
			if (GameData.isDebug)
			{
				pObj["IsDebug"] = GameData.isDebug;
			}
			pObj["Server"] = GameData.Shared.serverId;
			pObj["HeroId"] = hero.id;
			pObj["Name"] = hero.name;
			pObj["Level"] = hero.level;
			pObj["World"] = Singleton<DataManager>.Shared.getWorldById(hero.curStayWorld).name;
			pObj["StayCity"] = Singleton<DataManager>.Shared.getCityById(hero.curStayCity).name;
			pObj["City"] = Singleton<DataManager>.Shared.getCityByIndex(hero.curFightCityIndex).name;
			// A babel layer is stored only when the city has one, under a key such as
			// "<cityId>Babel".
			if (city?.item.babel != null)
			{
				pObj[city.item.id + "Babel"] = city.babel.curLayer;
			}
			// City index 3 and battle 4 give 34; values stay distinct only while the battle index
			// is below 10.
			pObj["BattleIndex"] = hero.curFightCityIndex * 10 + hero.curFightBattleIndex;
			pObj["Vip"] = GameData.Shared.vip.level;
			pObj["VipExp"] = GameData.Shared.vip.Exp;
			// The wanted and TV levels are shown one higher than stored.
			pObj["Recruit"] = string.Format("High:{0}-{1}\nLow:{2}-{3}\nWanted:{4}-{5}\nTV:{6}-{7}", GameData.Shared.highLuck.Level,
			                                GameData.Shared.highLuck.Exp, GameData.Shared.lowLuck.Level, GameData.Shared.lowLuck.Exp,
			                                GameData.Shared.wantedModel.level + 1, GameData.Shared.wantedModel.exp,
			                                GameData.Shared.tv.Level + 1, GameData.Shared.tv.Exp);
			pObj["Gold"] = hero.Gold;
			pObj["Coin"] = hero.Coin;
			pObj["Power"] = GameData.Shared.GetTeamPower();
			pObj["Date"] = GameData.Shared.curDate;
			TimeSpan timeSpan = TimeSpan.FromSeconds(GameData.Shared.totalRunSeconds);
			// 90061 seconds shows as 1 day, 1 hour, 1 minute; seconds are dropped.
			pObj["PlayTime"] = string.Format("{0}天{1}小时{2}分", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes);
			pObj["Version"] = Application.version ?? "";
			await pObj.SaveAsync();
		}
		catch (Exception ex)
		{
			LogVC.Log(ex.Message);
		}
	}

	public delegate void FetchGameDataDelegate(Exception ex, ParseObject pObj);

	/// <summary>
	/// The delegate gets (null, row) when a row is found, (null, null) when none is, and
	/// (exception, null) when the query fails.
	/// </summary>
	public static async void FetchGameData(string heroId, FetchGameDataDelegate fetchGameDataDelegate)
	{
		ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("GameData")
			.WhereEqualTo("HeroId", heroId);
		ParseObject pObj = null;
		try
		{
			List<ParseObject> pObjs = (await query.FindAsync()).ToList();
			if (pObjs.Count > 0)
			{
				pObj = pObjs[0];
				if (fetchGameDataDelegate != null)
				{
					fetchGameDataDelegate(null, pObj);
				}
			}
			else
			{
				if (fetchGameDataDelegate != null)
				{
					fetchGameDataDelegate(null, pObj);
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
			if (fetchGameDataDelegate != null)
			{
				fetchGameDataDelegate(ex, pObj);
			}
		}
	}

	//检查公告
	public static async void CheckNotice(Transform trans)
	{
		// Shows the "Notice" text of the current server's "ServerList" row, if it is not empty;
		// errors are only logged.
		ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("ServerList")
			.WhereEqualTo("ServerId", GameData.Shared.serverId);
		try
		{
			List<ParseObject> list = (await query.FindAsync()).ToList();
			if (list.Count > 0)
			{
				string msg = null;
				list[0].TryGetValue("Notice", out msg);
				if (msg?.Length > 0)
				{
					AlertUtil.Show(trans.root, "公告", msg);
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
		}
	}

	public delegate void CheckDelegate(bool result, string msg);

	//检查新版本
	public static async Task CheckVersion(CheckDelegate checkDelegate)
	{
		// Reads the newest version from the "GameInfo" row named "Version". result is true only
		// when that version is higher than Application.version.
		ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("GameInfo").WhereEqualTo("Name", "Version");
		try
		{
			// A version string that System.Version cannot parse throws, and the caller gets
			// (false, message) from the catch.
			List<ParseObject> list = new List<ParseObject>(await query.FindAsync());
			if (list.Count > 0)
			{
				string version = list[0].Get<string>("Value");
				string curVersion = Application.version;
				// Compared part by part as numbers, so "1.10" is above "1.9".
				if (new Version(curVersion).CompareTo(new Version(version)) >= 0)
				{
					if (checkDelegate != null)
					{
						checkDelegate(false, "已是最新版本，最新版本" + version + "，当前版本" + curVersion + "。");
					}
				}
				else
				{
					if (checkDelegate != null)
					{
						checkDelegate(true, "发现新版本，最新版本" + version + "，当前版本" + curVersion + "。");
					}
				}
			}
			else
			{
				if (checkDelegate != null)
				{
					checkDelegate(false, "未查到最新版本");
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
			if (checkDelegate != null)
			{
				checkDelegate(false, ex.Message);
			}
		}
	}

	//抓取文件
	public delegate void FetchTextDelegate(bool result, string text);

	public static async void FetchText(string name, FetchTextDelegate fetchTextDelegate)
	{
		// The row name carries the app version, for example "Help_1.3", so each build reads its
		// own text.
		ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("GameInfo").WhereEqualTo("Name", name + "_" + Application.version);
		try
		{
			List<ParseObject> list = new List<ParseObject>(await query.FindAsync());
			if (list.Count > 0)
			{
				string value = list[0].Get<string>("Value");
				if (fetchTextDelegate != null)
				{
					fetchTextDelegate(true, value);
				}
			}
			else
			{
				if (fetchTextDelegate != null)
				{
					fetchTextDelegate(false, "未找到对应资源");
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
			if (fetchTextDelegate != null)
			{
				fetchTextDelegate(false, ex.Message);
			}
		}
	}

	//检查礼物
	public static async void CheckGift()
	{
		// Only this hero's unclaimed rows; the empty-result case does nothing.
		ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("Gift")
			.WhereEqualTo("HeroId", GameData.Shared.hero.id).WhereEqualTo("HadGot", false);
		try
		{
			List<ParseObject> pObjs = (await query.FindAsync()).ToList();
			foreach (ParseObject pObj in pObjs)
			{
				// Each gift is marked claimed on the server before it is granted locally; one
				// SaveAsync per gift.
				pObj["HadGot"] = true;
				await pObj.SaveAsync();
				string title = pObj.Get<string>("Title");
				string msg = pObj.Get<string>("Msg");
				RewardVC vc = RewardVC.Create(MapVC.shared.transform.root, title, msg);
				vc.audioName = "Task";
				string id = pObj.Get<string>("Id");
				int level = pObj.Get<int>("Level");
				int num = pObj.Get<int>("Num");
				var product = Singleton<DataManager>.Shared.CreateProduct(id, level, num);
				vc.Add(product);
				GameData.Shared.hero.bag.Add(product);
			}
			if (pObjs.Count > 0)
			{
				// One local save after all gifts are granted.
				GameData.Save();
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
		}
	}

	/// <summary>
	/// With no objId, grants every unexpired automatic gift. With an objId, redeems that one
	/// non-automatic gift code. Expiry is checked against server time, not the device clock.
	/// </summary>
	public static async void CheckGiftAll(string objId = null, ResultDelegate resultDelegate = null)
	{
		try
		{
			//先从服务器上获取一下时间
			DateTime date = await GetServerTimeAsync();
			ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("GiftAll").WhereGreaterThan("EndDate", date);
			//领取礼包
			if (objId != null)
			{
				query = query.WhereEqualTo("Auto", false).WhereEqualTo("objectId", objId);
			}
			else
			{
				query = query.WhereEqualTo("Auto", true);
			}
			List<ParseObject> pObjs = (await query.FindAsync()).ToList();
			int gotCount = 0;
			foreach (ParseObject pObj in pObjs)
			{
				//避免重复领取
				if (!GameData.Shared.gotGifts.Contains(pObj.ObjectId))
				{
					GameData.Shared.gotGifts.Add(pObj.ObjectId);
					string title = pObj.Get<string>("Title");
					string msg = pObj.Get<string>("Msg");
					RewardVC vc = RewardVC.Create(MapVC.shared.transform.root, title, msg);
					vc.audioName = "Task";
					string id = pObj.Get<string>("Id");
					int level = pObj.Get<int>("Level");
					int giftNum = pObj.Get<int>("Num");
					var product = Singleton<DataManager>.Shared.CreateProduct(id, level, giftNum);
					vc.Add(product);
					GameData.Shared.hero.bag.Add(product);
					gotCount++;
				}
			}
			if (gotCount > 0)
			{
				GameData.Save();
				if (resultDelegate != null)
				{
					resultDelegate(true, string.Format("获取礼包成功！共获得{0}个礼包。", gotCount));
				}
			}
			else
			{
				// No granted gift either means nothing matched or everything that matched was
				// already in gotGifts; the two give different messages.
				if (pObjs.Count == 0)
				{
					//找不到
					if (resultDelegate != null)
					{
						resultDelegate(false, "获取礼包失败！找不到该礼包或此礼包码已过期!");
					}
				}
				else
				{
					//重复领取
					if (resultDelegate != null)
					{
						resultDelegate(false, "获取礼包失败！该礼包已领取过了。");
					}
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
			if (resultDelegate != null)
			{
				resultDelegate(false, ex.Message);
			}
		}
	}

	public delegate void ResultDelegate(bool result, string msg);

	//检查角色名
	public static async void CheckName(string name, ResultDelegate resultDelegate)
	{
		// Any "GameData" row with this name counts as taken; true means the name is free.
		ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("GameData").WhereEqualTo("Name", name);
		try
		{
			if ((await query.FindAsync()).ToList().Count > 0)
			{
				if (resultDelegate != null)
				{
					resultDelegate(false, "角色名重复，请修改后再试！");
				}
			}
			else
			{
				if (resultDelegate != null)
				{
					resultDelegate(true, "");
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
			if (resultDelegate != null)
			{
				resultDelegate(false, "网络异常，请检测网络连接！" + ex.Message);
			}
		}
	}

	//上传游戏存档
	public static async void UploadGameSave(GameData data, ResultDelegate resultDelegate = null)
	{
		// If the hero has no save folder, nothing is uploaded and the delegate is not called.
		string dirPath = Application.persistentDataPath + "/Save/" + data.hero.id;
		if (Directory.Exists(dirPath))
		{
			DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
			ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("GameSave2")
				.WhereEqualTo("SaveId", data.hero.id);
			try
			{
				List<ParseObject> pObjs = (await query.FindAsync()).ToList();
				ParseObject pObj = null;
				// One "GameSave2" row per hero id. Rerunning overwrites Contents but keeps an
				// existing HadFetched value.
				if (pObjs.Count > 0)
				{
					pObj = pObjs[0];
				}
				else
				{
					pObj = new ParseObject("GameSave2");
					pObj["SaveId"] = data.hero.id;
					pObj["HeroName"] = data.hero.name;
					pObj["HadFetched"] = false;//是否被下载
				}
				FileInfo[] files = dirInfo.GetFiles();
				Dictionary<string, string> dic = new Dictionary<string, string>();
				foreach (FileInfo f in files)
				{
					string txt = Singleton<FileUtil>.Shared.LoadText("/Save/" + data.hero.id + "/" + f.Name, false);
					// "OnlineModel.json" is stored under the key "OnlineModel_json"; FetchGameSave
					// turns underscores back into dots.
					string key = f.Name.Replace(".", "_");//保存时不允许.这个符号
					dic.Add(key, txt);
				}
				pObj["Contents"] = dic;
				await pObj.SaveAsync();
				if (resultDelegate != null)
				{
					resultDelegate(true, "备份成功！");
				}
			}
			catch (Exception ex)
			{
				LogVC.Log(ex.Message);
				if (resultDelegate != null)
				{
					resultDelegate(false, "错误！" + ex.Message);
				}
			}
		}
	}

	//抓取游戏存档
	public static async void FetchGameSave(string id, Action action)
	{
		if (id == null || id == "")
		{
			AlertUtil.Show(MainVC.shared.transform, "下载存档", "存档id不能为空，可联系作者获取。");
			return;
		}
		// Only a backup not yet downloaded matches, so each backup can be downloaded once.
		ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("GameSave2")
			.WhereEqualTo("objectId", id).WhereEqualTo("HadFetched", false);
		try
		{
			List<ParseObject> pObjs = (await query.FindAsync()).ToList();
			if (pObjs.Count > 0)
			{
				ParseObject pObj = pObjs[0];
				string saveId = pObj.Get<string>("SaveId");
				// An unusable SaveId throws, so nothing is written and the error alert is shown.
				if (!IsPlainFileName(saveId))
				{
					throw new InvalidDataException("SaveId: " + saveId);
				}
				Dictionary<string, object> dic = pObj.Get<Dictionary<string, object>>("Contents");
				foreach (KeyValuePair<string, object> pair in dic)
				{
					string key = pair.Key.Replace("_", ".");//之前保存时替换了.这个符号
					// Keys that are not plain file names are skipped, so writes stay inside this
					// save's folder.
					if (!IsPlainFileName(key))
					{
						LogVC.Log("Skip save file " + key);
						continue;
					}
					Singleton<FileUtil>.Shared.SaveText("/Save/" + saveId + "/" + key, pair.Value.ToString());
				}
				// The row is marked downloaded only after every file is written.
				pObj["HadFetched"] = true;
				await pObj.SaveAsync();
				AlertUtil.Show(MainVC.shared.transform, "下载存档", string.Format("下载成功！已更新{0}个存档！", pObjs.Count), true);
				if (action != null)
				{
					action();
				}
			}
			else
			{
				AlertUtil.Show(MainVC.shared.transform, "下载存档", "下载失败！未找到相关存档或该存档已被下载过！", true);
			}
		}
		catch (Exception ex)
		{
			LogVC.Log(ex.Message);
			AlertUtil.Show(MainVC.shared.transform, "下载存档", "错误！" + ex.Message, true);
		}
	}

	//文件名只能是单层名称，不能包含目录
	private static bool IsPlainFileName(string name)
	{
		// Rejects empty names, "." and "..", either slash, and any character the platform forbids
		// in file names. For example, "../x" and "a/b" fail and "Hero.json" passes.
		return !string.IsNullOrEmpty(name) && name != "." && name != ".."
			&& name.IndexOf('/') < 0 && name.IndexOf('\\') < 0
			&& name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
	}

	//设置资源
	public static async void SetupRes()
	{
		// Uploads gzip-compressed copies of the listed Resources text assets to the "GameRes" row
		// for this app version, creating that row if needed.
		string[] paths = { "data/Levels" };
		var reses = new Dictionary<string, string>();
		foreach (string path in paths)
		{
			string text = Resources.Load<TextAsset>(path).text;
			string txt = GZipUtil.Compress(text);
			reses.Add(path, txt);
		}
		ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("GameRes").WhereEqualTo("Version", Application.version);
		List<ParseObject> pObjs = (await query.FindAsync()).ToList();
		ParseObject pObj = null;
		if (pObjs.Count > 0)
		{
			pObj = pObjs[0];
		}
		else
		{
			pObj = new ParseObject("GameRes");
			pObj["Version"] = Application.version;
		}
		pObj["Reses"] = reses;
		await pObj.SaveAsync();
	}

	public delegate void FetchResDelegate(bool result, Dictionary<string, object> reses);

	/// <summary>
	/// A query error is only logged and then treated like a missing row, so the delegate gets
	/// (false, null).
	/// </summary>
	public static async void FetchRes(FetchResDelegate fetchResDelegate)
	{
		ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("GameRes").WhereEqualTo("Version", Application.version);
		ParseObject pObj = null;
		try
		{
			List<ParseObject> pObjs = (await query.FindAsync()).ToList();
			if (pObjs.Count > 0)
			{
				pObj = pObjs[0];
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
		}
		if (pObj != null)
		{
			Dictionary<string, object> reses = pObj.Get<Dictionary<string, object>>("Reses");
			Debug.Log("FetchRes " + Application.version);
			if (fetchResDelegate != null)
			{
				fetchResDelegate(true, reses);
			}
		}
		else
		{
			if (fetchResDelegate != null)
			{
				fetchResDelegate(false, null);
			}
		}
	}

	//抓取服务器
	public delegate void FetchServerDelegate(Exception e, List<ServerItem> servers);

	public static async void FetchServers(FetchServerDelegate fetchServerDelegate)
	{
		ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("ServerList");
		List<ServerItem> servers = new List<ServerItem>();
		try
		{
			List<ParseObject> pObjs = (await query.FindAsync()).ToList();
			foreach (ParseObject pObj in pObjs)
			{
				// Contains compares with Equals, so a server is listed only when an entry equals
				// GameData.DeviceType as an object.
				List<object> deviceTypes = pObj.Get<List<object>>("DeviceTypes");
				if (deviceTypes.Contains(GameData.DeviceType))
				{
					ServerItem server = new ServerItem();
					server.id = pObj.Get<string>("ServerId");
					server.name = pObj.Get<string>("ServerName");
					server.state = pObj.Get<string>("State");
					server.clientVersion = pObj.Get<string>("ClientVersion");
					server.devices = deviceTypes;
					servers.Add(server);
				}
			}
			if (fetchServerDelegate != null)
			{
				fetchServerDelegate(null, servers);
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
			if (fetchServerDelegate != null)
			{
				// On failure the delegate also gets the servers collected up to that point.
				fetchServerDelegate(ex, servers);
			}
		}
	}
}
