/*
 * Applies every damage record to Hp. For each target still alive, the target's armor and buffs
 * adjust the entry with CalDamage, and then Xuruo on the caster, YiLi on the target and Xixue on
 * the caster run. A pending buff is offered to the target's armor with AddBuff and is added if it
 * is still set. The value is then subtracted or added according to its type, Dps is updated for
 * each applied entry, and the Dps view refreshes once at the end.
 */
using BehaviorDesigner.Runtime.Tasks;
using System.Linq;
using UnityEngine;
public class BattleCalDamage : Action {
  public override void OnStart() {
    BattleVC vc = gameObject.GetComponent<BattleVC>();
    BattleModel battle = vc.battle;

    // 计算伤害
    for (int i = 0; i < battle.damages.Values.Count; i++) {
      DamageModel damage = battle.damages.Values.ElementAt(i);
      for (int j = 0; j < damage.targets.Count; j++) {
        DamageTarget target = damage.targets[j];
        // 死过的不算
        if (target.beCaster.Hp > 0) {
          target.beCaster.ArmorAction(Skill.ActionTime.CalDamage, battle, target);
          target.beCaster.BuffAction(Skill.ActionTime.CalDamage, battle, target);
          target.caster.ArmorAction(Skill.ActionTime.Xuruo, battle, target);
          target.beCaster.ArmorAction(Skill.ActionTime.YiLi, battle, target);
          target.caster.ArmorAction(Skill.ActionTime.Xixue, battle, target);
          if (target.buff != null) {
            target.beCaster.ArmorAction(Skill.ActionTime.AddBuff, battle, target);
            // Checked again because the AddBuff reaction can clear the buff, and a cleared buff is
            // not added.
            if (target.buff != null) {
              target.beCaster.AddBuff(target.buff);
            }
          }

          // Physic, Magic, Truth and DOT all lower Hp the same way, and Hp is not floored here, so
          // it can fall below 0; any type other than these and Heal changes no Hp.
          if (target.type == DamageTarget.Type.Physic || target.type == DamageTarget.Type.Magic || target.type == DamageTarget.Type.Truth || target.type == DamageTarget.Type.DOT) {
            target.beCaster.Hp -= target.value;
            battle.UpdateDps(target);
            Debug.Log(damage.caster.name + "对" + target.beCaster.name + ",造成伤害" + target.value + "->" + target.beCaster.Hp);
          } else if (target.type == DamageTarget.Type.Heal) {
            target.beCaster.Hp += target.value;
            battle.UpdateDps(target);
            // The cap is applied after UpdateDps, so Dps records the full heal: at 80 of 100 Hp, a
            // heal of 50 records 50 and leaves Hp at 100.
            if (target.beCaster.Hp > target.beCaster.GetTotalHpMax(true)) {
              target.beCaster.Hp = (target.beCaster.GetTotalHpMax(true));
            }
            Debug.Log(damage.caster.name + "对" + target.beCaster.name + ",治疗生命" + target.value + "->" + target.beCaster.Hp);
          }
        }
      }
    }
    vc.RefreshDps();
  }
}
