/*
 * Creates the player's first character. Start builds a random Hero and makes it both
 * GameData.Shared.hero and team slot 0. Buttons reroll its image, name and stats, or set its name,
 * sex and birthday. The Create button checks the name online, then swaps this screen for the map
 * panel. In debug builds a Test button reads a text line and rebuilds a high-level hero and full
 * team through CreateTest.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class CreateRoleVC : MonoBehaviour
{
    Hero hero;
    /// <summary>
    /// The RoleInfo child, cached in Start before any method that uses it.
    /// </summary>
    Transform infoNode;
    void Start()
    {
        infoNode = transform.Find("RoleInfo");
        InitHero();
        RefreshView();
        RefreshAtt();
        AddAction();
    }

    void InitHero()
    {
        this.hero = new Hero();
        hero.quality = GameData.Quality_Common;
        // Sex is a coin flip; the image and name are then drawn from the pool for that sex.
        hero.isMale = RandomUtil.Rand(0, 2) == 1;
        hero.birthday = new DateTime(2000, 1, 1);
        hero.image = DataManager.Shared.RandomRoleImage(hero.isMale);
        hero.name = DataManager.Shared.CreateRoleName(hero.isMale);
        hero.Coin = 100;
        hero.weapon = (Armor)DataManager.Shared.CreateProduct("2B", 1, 1);

        this.RandomAtt();

        // The new hero becomes the global hero and team leader at once, so other screens see the
        // draft before Create is pressed.
        GameData.Shared.hero = hero;

        GameData.Shared.teams[0] = hero;
    }

    /// <summary>
    /// Debug input is four comma-separated integers: the score target, armor score, level and
    /// realm level. Missing fields or non-numeric text throw on Parse or index.
    /// </summary>
    void CreateTest(string text)
    {
        var fields = text.Split(',');
        // The level is parsed before InitHero, so a bad level field throws before the current hero
        // is replaced.
        int level = int.Parse(fields[2]);
        InitHero();
        int targetScore = int.Parse(fields[0]);
        hero.UpgradeScoreTo(targetScore);
        hero.Gold = 99999;
        hero.Coin = 9999999;
        hero.curFightCityIndex = 30;
        hero.curTrialLevel = 1;
        hero.UpgradeTo(level);
        // Experience is set 1000 below the level cap.
        hero.Exp = hero.GetExpMax() - 1000;

        int armorScore = int.Parse(fields[1]);
        hero.weapon = DataManager.Shared.RandomArmor(true, armorScore, level);
        hero.armor = DataManager.Shared.RandomArmor(false, armorScore, level);
        hero.UpgradeRealmTo(int.Parse (fields[3]));

        // Slot 0 stays the hero. Every other slot gets a random role of the hero's quality and
        // level, with the same armor score and realm.
        for (int i = 1; i < GameData.Shared.teams.Length; i++)
        {
            var role = DataManager.Shared.RandomRole(hero.quality, level);
            role.weapon = DataManager.Shared.RandomArmor(true, armorScore, level);
            role.armor = DataManager.Shared.RandomArmor(false, armorScore, level);
            role.UpgradeRealmTo(int.Parse(fields[3]));
            GameData.Shared.teams[i] = role;
        }

        RefreshView();
        RefreshAtt();
    }

    void RandomAtt()
    {
        var hp = 120;
        // All integer math on a 120 budget. With a roll of 50: 40 * 50 / 200 = 10, doubled to Ap
        // 20. HpMax = 120 - 60 = 60, HpAdd 30, ApAdd 10. The final * 2 keeps Ap even.
        hero.Ap = hp / 3 * RandomUtil.Rand(20, 80) / 200 * 2;
        hero.HpMax = hp - hero.Ap * 3;
        hero.HpAdd = hero.HpMax * 50 / 100;
        hero.ApAdd = hero.Ap * 50 / 100;
    }

    void AddAction()
    {
        // The starting toggle is set before any listener is attached, so this setup does not
        // trigger an image reroll.
        if (hero.isMale)
        {
            infoNode.Find("Sex").Find("Male").GetComponent<Toggle>().isOn = true;
        }
        else
        {
            infoNode.Find("Sex").Find("FeMale").GetComponent<Toggle>().isOn = true;
        }

        infoNode.Find("Role").Find("Random").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            hero.image = DataManager.Shared.RandomRoleImage(hero.isMale);
            RefreshView();
        });

        infoNode.Find("Name").Find("Random").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            hero.name = DataManager.Shared.CreateRoleName(hero.isMale);
            RefreshView();
        });

        infoNode.Find("Name").Find("Input").GetComponent<InputField>().onEndEdit.AddListener(delegate (string name)
        {
            // An empty name is refused. RefreshView writes the unchanged hero.name back into the
            // field.
            if (name.Length == 0)
            {
                //名字为空，恢复原来
                RefreshView();
                AlertUtil.Show(transform, "创建角色", "角色名称不能为空!", true);
            }
            else
            {
                hero.name = name;
                RefreshView();
            }
            
        });

        // Each handler ignores isOn: any value change on the Male toggle sets male, and on FeMale
        // sets female. It then rerolls the image.
        infoNode.Find("Sex").Find("Male").GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn)
        {
            hero.isMale = true;
            hero.image = DataManager.Shared.RandomRoleImage(hero.isMale);
            RefreshView();
        });

        infoNode.Find("Sex").Find("FeMale").GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn)
        {
            hero.isMale = false;
            hero.image = DataManager.Shared.RandomRoleImage(hero.isMale);
            RefreshView();
        });

        infoNode.Find("Att").Find("Random").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            RandomAtt();
            RefreshAtt();
        });

        infoNode.Find("Birthday").GetComponent<BirthdayVC>().selectAction = delegate (DateTime dateTime)
        {
            hero.birthday = dateTime;
        };

        transform.Find("Create").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            // The screen closes only after the name check succeeds; a failure shows the returned
            // message and stays here.
            OnlineModel.CheckName(hero.name, delegate (bool result, string msg)
            {
                if (result)
                {
                    TransformUtil.BuildPrefab(transform.root, "Prefab/MapPanel");
                    Destroy(gameObject);
                } else
                {
                    AlertUtil.Show(transform, "创建角色", msg);
                }
            });
        });

        // The Test button is hidden outside debug builds, but its listener is wired either way.
        transform.Find("Test").gameObject.SetActive(GameData.isDebug);
        transform.Find("Test").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            AlertInputVC.Create(transform, "测试角色", "请输入要测试的等级：").okDelegate = delegate(string text)
            {
                CreateTest(text);
            };
        });
    }

    void RefreshView()
    {
        var roleInfo = transform.Find("RoleInfo");
        TransformUtil.ImageCenterCrop(roleInfo.Find("Role").Find("Image"), "Role/" + hero.image);
        roleInfo.Find("Name").Find("Input").GetComponent<InputField>().text = hero.name;
    }

    void RefreshAtt()
    {
        var att = infoNode.Find("Att");
        att.Find("HP").GetComponent<Text>().text = "生命值：" + hero.GetHpText();
        att.Find("AP").GetComponent<Text>().text = "攻击力：" + hero.GetApText(); ;
        att.Find("HpAdd").GetComponent<Text>().text = string.Format("生命成长：{0}", hero.HpAdd);
        att.Find("ApAdd").GetComponent<Text>().text = string.Format("攻击成长：{0}", hero.ApAdd);
        att.Find("Power").GetComponent<Text>().text = string.Format("战斗力：{0}", hero.Power());
        att.Find("Score").GetComponent<Text>().text = string.Format("评分：{0}", hero.Score());
    }


    void Update()
    {

    }
}
