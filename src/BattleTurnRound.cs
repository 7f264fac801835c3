/*
 * Ends the current turn and moves on to the next. The attacker, if there is one, runs its RoundEnd
 * effects, refreshes its buff icons and is cleared, and then the side flips. Friend and enemy
 * turns alternate at the same attackIndex, which advances only after the enemy's turn. When the
 * index reaches TeamMax, a full round ends: roundNum grows, living roles run BattleRoundEnd, and
 * the UI refreshes.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
public class BattleTurnRound : Action {
  private BattleModel battle;
  public override void OnStart() {
    BattleVC vc = gameObject.GetComponent<BattleVC>();
    battle = vc.battle;
    battle.damages.Clear();
    if (battle.attacker != null) {
      Debug.Log(battle.attacker.id + " 完成回合 " + battle.roundNum);
      battle.attacker.ArmorAction(Skill.ActionTime.RoundEnd, battle);
      battle.attacker.BuffAction(Skill.ActionTime.RoundEnd, battle);
      vc.FindRoleNode(battle.attacker).GetComponent<BattleRoleVC>().RefreshBuff();
      battle.attacker = null;
    }
    if (battle.isFriendRound == false) {
      // The order is friend 0, enemy 0, friend 1, enemy 1 and so on; after the enemy in the last
      // slot the index reaches TeamMax, wraps to 0, and roundNum goes up.
      battle.attackIndex++;
      // 一轮结束
      if (battle.attackIndex >= GameData.TeamMax) {
        battle.attackIndex = 0;
        battle.roundNum++;
        // isGiveUp is set at the moment roundNum becomes 99.
        if (battle.roundNum == 99) {
          battle.isGiveUp = true;
        }
        BattleRoundEnd();
        vc.RefreshUI();
        vc.RefreshRolesView();
      }
    }
    battle.isFriendRound = !battle.isFriendRound;
    // attackTimes goes back to 1 for every new turn, whichever side it belongs to.
    battle.attackTimes = 1;
  }
  void BattleRoundEnd() {
    foreach (Role f in battle.friends) {
      // The dead, left at exactly 0 Hp too, take no round end.
      if (f != null && f.Hp > 0) {
        f.ArmorAction(Skill.ActionTime.BattleRoundEnd, battle);
        f.BuffAction(Skill.ActionTime.BattleRoundEnd, battle);
      }
    }
    foreach (Role enemy in battle.enemys) {
      if (enemy != null && enemy.Hp > 0) {
        enemy.ArmorAction(Skill.ActionTime.BattleRoundEnd, battle);
        enemy.BuffAction(Skill.ActionTime.BattleRoundEnd, battle);
      }
    }
  }
}
