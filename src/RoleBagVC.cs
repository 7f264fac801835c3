/*
 * Shows the team formation and the bench of recruited roles, and lets the player move roles
 * between them by drag and drop. RefreshFormation rebuilds one node per team slot, along with the
 * team power and relation summary; RefreshList rebuilds the bench and its size counter. Dropping
 * on a team slot swaps two slots or brings a bench role in, while dropping on the bench sends a
 * teammate out. Each move edits GameData.Shared.teams and the hero's roleBag and then hands the
 * matching refreshes to AsyncTaskUtil.Run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

class RoleBagVC: MonoBehaviour {

  // Start is called before the first frame update
  void Start() {
    RefreshFormation();
    RefreshList();
  }

  void OnDestroy() {
    // Closing the screen moves the game clock forward one hour, posts RefreshTime, and then saves,
    // so the new date is part of the save.
    GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
    Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
    GameData.Save();
  }

  void RefreshFormation() {
    // Assumes the hero is always in the team, so teamCount is at least 1 and
    // RecruitLimit[teamCount - 1] stays in range. A full team of 6 skips the lookup entirely.
    int teamCount = GameData.Shared.GetTeamateNum();
    // limitLevel stays 0 when the team is full. The drop handlers capture it and use it to stop an
    // empty slot being filled while the hero is below that level.
    var limitLevel = 0;
    if (teamCount < GameData.TeamMax) {
      // RecruitLimit is indexed by the number of roles already in the team: with 2 placed, entry 1
      // gives the hero level needed for a third.
      limitLevel = GameData.RecruitLimit[teamCount - 1];
      if (GameData.Shared.hero.level < limitLevel) {
        transform.Find("Limit").GetComponent<Text>().text = string.Format("主角达到<color=#00ff00ff>{0}级</color>可上阵新队友", limitLevel);
      } else {
        transform.Find("Limit").GetComponent<Text>().text = "当前可上阵新队友";
      }
    } else {
      transform.Find("Limit").GetComponent<Text>().text = "";
    }
    Transform formationPanel = transform.Find("FormationPanel");
    formationPanel.GetComponent<AutoListVC>().Clear();
    // One node is built for every entry in teams, including empty slots, so each slot is a drop
    // target.
    for (int i = 0; i < GameData.Shared.teams.Length; i++) {
      // Copied per iteration because the for variable is shared, and each delegate below has to
      // capture its own slot.
      int index = i;
      Role role = GameData.Shared.teams[index];
      Transform node = formationPanel.GetComponent<AutoListVC>().BuildNode();
      Transform nodeImage = node.Find("Image");
      // The rename lets drop handlers tell a drag from a team slot (TeamImage) from a drag from
      // the bench (RoleImage) by the sender's name.
      nodeImage.name = "TeamImage";
      nodeImage.GetComponent<Drager>().dragOutDelegate = delegate () {
        // The drag payload is the slot index and role, which the drop handlers read back as
        // datas[0] and datas[1].
        return new object[2] { index, role };
      };
      node.GetComponent<Droper>().dropDelegate = delegate (GameObject sender, object[] datas) {
        if (sender.name == "TeamImage") {
          int fromIndex = (int)datas[0];
          Role fromRole = (Role)datas[1];
          // Swaps the two slots, so dropping slot 0's role on slot 3 puts slot 3's role, or null,
          // into slot 0; dropping onto the same role, or an empty slot onto an empty slot, changes
          // nothing.
          if (fromRole != role) {
            GameData.Shared.teams[fromIndex] = role;
            GameData.Shared.teams[index] = fromRole;
            AsyncTaskUtil.Run(this, RefreshFormation);
          }
        } else if (sender.name == "RoleImage") {
          int bagIndex = (int)datas[0];
          Role benchRole = (Role)datas[1];
          if (role == GameData.Shared.hero) {
            ToastUtil.Show(transform, "主角本身不能下阵!");
            return;
          }
          // Only filling an empty slot is gated by hero level; replacing a teammate other than the
          // hero passes this check.
          if (role == null && GameData.Shared.hero.level < limitLevel) {
            ToastUtil.Show(transform, string.Format("主角达到<color=#00ff00ff>{0}级</color>可上阵新队友", limitLevel));
            return;
          }
          GameData.Shared.teams[index] = benchRole;
          AsyncTaskUtil.Run(this, RefreshFormation);
          // RefreshPower is posted as soon as teams holds the bench role.
          Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshPower);
          // The bench role leaves the bag first, then the displaced team member is reinserted at
          // bagIndex, the bench index it was dragged from.
          GameData.Shared.hero.roleBag.roles.Remove(benchRole);
          if (role != null) {
            GameData.Shared.hero.roleBag.Add(role, bagIndex);
          }
          AsyncTaskUtil.Run(this, RefreshList);
        }
      };
      // An empty slot is blanked and takes the first quality color; when RedTeam is true it shows
      // the red marker and a tap explains that a teammate can be placed there.
      if (role == null) {
        node.Find("Name").GetComponent<Text>().text = "";
        node.Find("Relate").GetComponent<Text>().text = "";
        node.Find("Realm").GetComponent<Text>().text = "";
        node.Find("HP").GetComponent<Text>().text = "";
        node.Find("AP").GetComponent<Text>().text = "";
        node.Find("Power").GetComponent<Text>().text = "";
        node.Find("Score").GetComponent<Text>().text = "";
        nodeImage.GetComponent<Image>().color = Color.clear;
        node.GetComponent<Image>().color = GameData.QualityColors[0];
        if (Singleton<RedModel>.Shared.RedTeam()) {
          node.Find("Red").gameObject.SetActive(true);
          node.GetComponent<Button>().onClick.AddListener(delegate () {
            ToastUtil.Show(transform, "当前位置可上阵新队友！");
          });
        } else {
          node.Find("Red").gameObject.SetActive(false);
        }
      } else {
        node.Find("Name").GetComponent<Text>().text = string.Format("{0} Lv{1}", role.name, role.level);
        string relatesText = "";
        // Each relation id of the role is resolved to its name through DataManager, one name per
        // line.
        foreach (string item in role.relates.Values) {
          RelateItem relateItem = Singleton<DataManager>.Shared.RelateById(item);
          relatesText = relatesText + relateItem.name + "\n";
        }
        node.Find("Relate").GetComponent<Text>().text = relatesText;
        // A Realm of 0 shows no text; higher values index RealmTexts.
        node.Find("Realm").GetComponent<Text>().text = ((role.Realm > 0) ? GameData.RealmTexts[role.Realm] : "");
        node.Find("HP").GetComponent<Text>().text = "生命值：" + role.GetHpText();
        node.Find("AP").GetComponent<Text>().text = "攻击力：" + role.GetApText();
        node.Find("Power").GetComponent<Text>().text = string.Format("战斗力：{0}", role.Power());
        node.Find("Score").GetComponent<Text>().text = string.Format("评分：{0}", role.Score());
        node.Find("Red").gameObject.SetActive(Singleton<RedModel>.Shared.RedRole(role));
        nodeImage.GetComponent<Image>().color = Color.white;
        nodeImage.ImageCenterCrop("Role/" + role.image);
        node.GetComponent<Image>().color = GameData.QualityColors[role.quality];
        node.GetComponent<Button>().onClick.AddListener(delegate () {
          RoleInfoVC roleInfoVC = RoleInfoVC.Create(transform, role, true, true);
          // Equipment changes made in the info panel rebuild the formation, so the stats shown
          // here stay current.
          roleInfoVC.equipDelegate = RefreshFormation;
        });
      }
    }
    transform.Find("Power").GetComponent<Text>().text = string.Format("队伍战斗力：{0}", GameData.Shared.GetTeamPower());
    // Relations are counted across the whole team, and each entry shows its name, its member count
    // and the requirement text for that count.
    var relates = Singleton<DataManager>.Shared.GetRoleRelates(GameData.Shared.teams);
    var txt = "羁绊：";
    foreach (string key in relates.Keys) {
      RelateItem relateMsg = Singleton<DataManager>.Shared.RelateById(key);
      var count = relates[key].Count;
      txt += string.Format("{0}({1})", relateMsg.name, count);
      var relateLevel = 0;
      txt += Singleton<DataManager>.Shared.GetRelateRequest(relateMsg, count, out relateLevel) + " ";
    }
    transform.Find("RelateDesc/Text").GetComponent<Text>().text = txt;
    // RelateDesc is a fixed node that every refresh reaches again, and onClick keeps adding
    // listeners, so removing them first stops one tap from opening several panels.
    transform.Find("RelateDesc").GetComponent<Button>().onClick.RemoveAllListeners();
    transform.Find("RelateDesc").GetComponent<Button>().onClick.AddListener(delegate () {
      RelateVC relateVC = TransformUtil.BuildPrefab(transform.parent, "Prefab/RelatePanel", true).GetComponent<RelateVC>();
      // The panel receives the relation map from this refresh, captured by the delegate.
      relateVC.relates = relates;
    });
  }

  void RefreshList() {
    RoleBag bag = GameData.Shared.hero.roleBag;
    // Shows the bench count against the VIP roleMax, in green when CheckSize passes and red
    // otherwise.
    transform.Find("Size").GetComponent<Text>().text = "队友上限：" + StringUtil.ColorStr(string.Format("{0}/{1}", bag.FriendsCount(), GameData.Shared.vip.cur.roleMax), bag.CheckSize() ? Color.green : Color.red);
    Transform list = transform.Find("List");
    // The same handler is set on the list and on every bench node, so a drop anywhere on the bench
    // acts the same; only drags from team slots are handled.
    Droper.DropDelegate benchDrop = delegate (GameObject sender, object[] datas) {
      if (sender.name == "TeamImage") {
        int i = (int)datas[0];
        Role role = (Role)datas[1];
        if (role != null) {
          if (role == GameData.Shared.hero) {
            ToastUtil.Show(transform, "主角本身不能下阵!");
            return;
          }
          // Sending a teammate out leaves its slot null and puts the role at index 0, the front of
          // the bench.
          GameData.Shared.teams[i] = null;
          AsyncTaskUtil.Run(this, RefreshFormation);
          Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshPower);
          bag.Add(role, 0);
          AsyncTaskUtil.Run(this, RefreshList);
        }
      }
    };
    list.GetComponent<Droper>().dropDelegate = benchDrop;
    Transform content = list.Find("Content");
    content.GetComponent<AutoListVC>().Clear();
    for (int i = 0; i < bag.roles.Count; i++) {
      // Copied for the same reason as in RefreshFormation; null entries in roles get no node, so
      // node order can differ from bench indexes.
      int index = i;
      Role role = bag.roles[index];
      if (role != null) {
        Transform node = content.GetComponent<AutoListVC>().BuildNode();
        node.name = "RoleNode";
        node.GetComponent<Droper>().dropDelegate = benchDrop;
        node.GetComponent<Image>().color = GameData.QualityColors[role.quality];
        node.Find("Name").GetComponent<Text>().text = string.Format("{0} Lv{1}", role.name, role.level);
        string relatesText = "";
        foreach (string item in role.relates.Values) {
          RelateItem relateItem = Singleton<DataManager>.Shared.RelateById(item);
          relatesText = relatesText + relateItem.name + "\n";
        }
        node.Find("Relate").GetComponent<Text>().text = relatesText;
        node.Find("Realm").GetComponent<Text>().text = ((role.Realm > 0) ? GameData.RealmTexts[role.Realm] : "");
        node.Find("HP").GetComponent<Text>().text = "生命值：" + role.GetHpText();
        node.Find("AP").GetComponent<Text>().text = "攻击力：" + role.GetApText();
        node.Find("Power").GetComponent<Text>().text = string.Format("战斗力：{0}", role.Power());
        node.Find("Score").GetComponent<Text>().text = string.Format("评分：{0}", role.Score());
        Transform image = node.Find("Image");
        // RoleImage is the sender name that the team slots' drop handler checks for bench drags.
        image.name = "RoleImage";
        image.ImageCenterCrop("Role/" + role.image);
        image.GetComponent<Drager>().dragOutDelegate = delegate () {
          // The payload carries this bench index, and a team drop uses it to put the displaced
          // teammate back at the same position.
          return new object[2] { index, role };
        };
        node.GetComponent<Button>().onClick.AddListener(delegate () {
          RoleInfoVC roleInfoVC = RoleInfoVC.Create(transform, role, true, true);
          roleInfoVC.equipDelegate = RefreshList;
          // Selling returns the role's weapon and armor to the hero's item bag, clears them from
          // the role, removes the role from the bench, and then calls RefreshList directly.
          roleInfoVC.setAction(RoleInfoVC.Action.SellRole, delegate (RoleInfoVC.Action targetAction, Role targetRole) {
            Hero hero = GameData.Shared.hero;
            if (targetRole.weapon != null) {
              hero.bag.Add(targetRole.weapon);
              targetRole.weapon = null;
            }
            if (targetRole.armor != null) {
              hero.bag.Add(targetRole.armor);
              targetRole.armor = null;
            }
            hero.roleBag.roles.Remove(targetRole);
            RefreshList();
          });
        });
      }
    }
  }
}
