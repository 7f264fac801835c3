/*
 * Clears the damage records and runs the attacker's RoundStart armor and buff effects, leaving any
 * damage they register in the records. battle.attacker must already be set, because it is used
 * without a null check.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
public class BattleRoundStart : Action {
  public override void OnStart() {
    BattleModel battle = gameObject.GetComponent<BattleVC>().battle;
    battle.damages.Clear();
    battle.attacker.ArmorAction(Skill.ActionTime.RoundStart, battle);
    battle.attacker.BuffAction(Skill.ActionTime.RoundStart, battle);
    Debug.Log(battle.attacker.id + " 开始回合 " + battle.roundNum);
  }
}
