/*
 * Sets up an ordinary attack. It clears the damage records and stops if the attacker is dead or
 * carries HunmiBuff. Otherwise the attacker's armor picks targets with SetTarget, and default
 * enemies are used at full attack power when none were picked. Passes over every record then run
 * AttackCount and DongCha, then ACrit through each target's caster, then Gedang through each
 * target, so values are adjusted before any Hp changes.
 */
using BehaviorDesigner.Runtime.Tasks;
using System.Linq;
using UnityEngine;
public class BattleAttackStart : Action {
  public override void OnStart() {
    BattleVC vc = gameObject.GetComponent<BattleVC>();
    BattleModel battle = vc.battle;
    battle.damages.Clear();
    // An attacker left at exactly 0 Hp by its own round start (a bleed) does not attack.
    if (battle.attacker.Hp <= 0) return;
    // 昏迷
    if (battle.attacker.GetActiveBuff(typeof(HunmiBuff)) != null) {
      // A stunned attacker spends its turn on HunmiEnd and a buff-icon refresh, and it attacks no
      // one; the records stay empty because they were just cleared.
      battle.attacker.BuffAction(Skill.ActionTime.HunmiEnd, battle);
      vc.FindRoleNode(battle.attacker).GetComponent<BattleRoleVC>().RefreshBuff();

      return;
    }
    // 计算攻击对象
    battle.attacker.ArmorAction(Skill.ActionTime.SetTarget, battle);
    // Only the attacker's own record is checked, so targets that SetTarget puts under another
    // caster still let the fallback run.
    if (battle.GetDamage(battle.attacker).targets.Count == 0) {
      // 默认目标，造成100%攻击力伤害
      var targets = battle.GetDefaultEnemys(battle.attacker);
      foreach (Role role in targets) {
        // GetTotalAp is read once per target, so each default enemy gets the full value: with an
        // Ap of 120 and two enemies, two targets of 120 are added.
        var value = battle.attacker.GetTotalAp();
        battle.GetDamage(battle.attacker).AddAttackTarget(role, value);
      }
    }
    // 攻击动作计数
    for (int i = 0; i < battle.damages.Values.Count; i++) {
      DamageModel damage = battle.damages.Values.ElementAt(i);
      damage.caster.ArmorAction(Skill.ActionTime.AttackCount, battle);
      // 洞察
      for (int j = 0; j < damage.targets.Count; j++) {
        DamageTarget target = damage.targets[j];
        target.caster.ArmorAction(Skill.ActionTime.DongCha, battle, target);
        target.caster.BuffAction(Skill.ActionTime.DongCha, battle, target);
      }
    }
    // 攻方暴击闪避
    for (int i = 0; i < battle.damages.Values.Count; i++) {
      DamageModel damage = battle.damages.Values.ElementAt(i);
      for (int j = 0; j < damage.targets.Count; j++) {
        DamageTarget target = damage.targets[j];
        target.caster.ArmorAction(Skill.ActionTime.ACrit, battle, target);
        target.caster.BuffAction(Skill.ActionTime.ACrit, battle, target);
      }
    }
    // 格挡
    for (int i = 0; i < battle.damages.Values.Count; i++) {
      DamageModel damage = battle.damages.Values.ElementAt(i);
      for (int j = 0; j < damage.targets.Count; j++) {
        DamageTarget target = damage.targets[j];
        target.beCaster.ArmorAction(Skill.ActionTime.Gedang, battle, target);
        target.beCaster.BuffAction(Skill.ActionTime.Gedang, battle, target);
      }
    }
  }
}
