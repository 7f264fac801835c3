/*
 * Holds the main character's saved state and the rules that change it. Coin, Gold and Energy are
 * stored XOR-masked with a fresh random key on each set, and only the shared hero posts refresh
 * notifications; Cost and Earn go through these setters. UpdateEnergy regenerates energy over
 * frame time, and UpdateTask, CheckTask and UpdateTaskEnemy advance tasks, consume required items
 * and grant rewards.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine; 

//主角
public class Hero :Role
{
	/// <summary>
	/// Backing fields store value XOR key, so the starting 120 with a zero key reads as 120.
	/// Json.NET skips them and saves the public properties, which return the unmasked values.
	/// </summary>
	[JsonIgnore] private int energy = 120;
	[JsonIgnore] private int coin, coinKey;
	[JsonIgnore] private int gold, goldKey;
	public float energyTime;
	[JsonIgnore] int energyKey;
	public string curStayWorld = "Earth";
	public bool isInCity = true;
	public string curStayCity;
	public int curFightCityIndex;
	public int curFightBattleIndex;
	public int animSpeed = 1;

	public RoleBag roleBag = new RoleBag();
	public Bag bag = new Bag();
	public List<TaskModel> tasks = new List<TaskModel>();
	
	//私密奖励
	public Special special;
	public DateTime specialEndDate;

	public int Coin
	{
		get
		{
			return coin ^ coinKey;
		}
		set {
			coinKey = RandomUtil.Rand(0, int.MaxValue);
			coin = value ^ coinKey;

			if (GameData.Shared != null && this == GameData.Shared.hero)
			{ 
				Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshMoney);
			}
		}
	}
	
	public int Gold
	{
		get
		{
			return gold ^ goldKey;
		}
		set {
			goldKey = RandomUtil.Rand(0, int.MaxValue);
			gold = value ^ goldKey;

			if (GameData.Shared != null && this == GameData.Shared.hero)
			{ 
				Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshMoney);
			}
		}
	}
	
	public int Energy {
		get
		{ 
			return energy ^ energyKey;
		}
		set {
			// The delta is read before re-keying, because Energy decodes with the current key;
			// going from 50 to 45 reports -5.
			int addV = value - Energy;
			energyKey = RandomUtil.Rand(0, int.MaxValue);
			energy = value ^ energyKey;
			
			if (GameData.Shared != null && this == GameData.Shared.hero)
			{ 
				Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshEnergy, addV);
			}
		}
	}

	//元界开启
	public bool isOpenYiJie()
	{
		return curFightCityIndex > 20;
	}

	public bool Cost(string costId, int costNum)
	{
		// A negative amount would raise the balance, so it is refused; unknown ids and short
		// balances also return false and change nothing.
		if (costNum < 0)
			return false;
		
		switch (costId)
		{
			case "Gold":
				if (Gold >= costNum)
				{
					Gold -= costNum;
					return true;
				}
				break;
			case "Coin":
				if (Coin >= costNum)
				{
					Coin -= costNum;
					return true;
				}
				break;
			case "Energy":
				if (Energy >= costNum)
				{
					Energy -= costNum;
					return true;
				}
				break;
		}

		return false;
	}
	
	public void Earn(string costId, int costNum)
	{
		switch (costId)
		{
			case "Gold":
				Gold += costNum;
				break;
			case "Coin":
				Coin += costNum;
				break;
		}
	}


	/// <summary>
	/// 体勇值再生
	/// </summary>
	public void UpdateEnergy()
	{
		// Regeneration stops at the VIP cap. With energyTime at 59.5, a 0.7 s frame leaves 0.2 and
		// Energy rises by 1; at most one point is added per call.
		if (Energy < GameData.Shared.vip.cur.energyMax)
		{
			energyTime += Time.deltaTime;
			if (energyTime >= 60.0f)
			{
				energyTime -= 60.0f;
				Energy += 1;
			}
		}
	}

	/// <summary>
	/// 更新任务
	/// </summary>
	public void UpdateTask(Transform trans, string cityName, string placeName) {
		// Finished tasks are collected first and removed afterwards by backward index, since
		// removing from the list inside foreach would throw.
		HashSet<TaskModel> doneTasks = new HashSet<TaskModel>();
		foreach (var task in this.tasks)
		{
			if (task.dstCity == cityName && task.dstPlace == placeName)
			{
				if (CheckTask(trans, task))
				{
					doneTasks.Add(task);
				}
			}
		}

		if (doneTasks.Count>0)
		{
			for (int i = this.tasks.Count-1; i >= 0; i--)
			{
				if (doneTasks.Contains(this.tasks[i]))
				{
					this.tasks.RemoveAt(i);
				}
			}
			Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTask);
		}
	} 
	
	/// <summary>
	/// 检查任务
	/// </summary>
	public bool CheckTask(Transform trans, TaskModel task)
	{
		// A task is done only when every required product is held in the needed count and every
		// enemy goal is met; empty lists pass.
		bool isDone = true;
		foreach (var product in task.products)
		{
			if (bag.GetNum(product.id) < product.Num)
			{
				isDone = false;
				break;
			}
		}

		foreach (var enemy in task.enemys)
		{
			if (enemy.cur < enemy.num)
			{
				isDone = false;
				break;
			}
		}

		if (isDone)
		{
			RewardVC rewardVC = RewardVC.Create(trans, "任务完成", $"完成任务《{task.title}》，获得以下奖励：");
			rewardVC.audioName = "Task";
			foreach (var product in task.products)
			{
				bag.Remove(product, product.Num);
			}
			foreach (var product in task.rewards)
			{
				bag.Add(product);
				rewardVC.Add(product);
			}
		}

		return isDone;
	}

	public void UpdateTaskEnemy(Transform trans, Role role)
	{
		bool changed = false;
		foreach (var task in tasks)
		{
			foreach (var enemy in task.enemys)
			{
				// Each matching kill goal below its target gains one, so a role listed in several
				// tasks advances all of them.
				if (enemy.role?.dataId == role.dataId && enemy.cur < enemy.num)
				{
					enemy.cur++;
					ToastUtil.ShowTop(trans, $"{task.title}:{role.name} {enemy.cur}/{enemy.num}");
					changed = true;
				}
			}
		}

		if (changed)
		{
			Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTask);
		}
	} 

	//私密主题
	public const int Trial_TianShi = 0;

	public int curTrialLevel = 0;
}
