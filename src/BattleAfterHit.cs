/*
 * Runs the reactions that follow a hit. It takes the damage records of the hit that has just been
 * applied and swaps in an empty dictionary. It then lets each struck target's armor react with
 * FanJi, so anything those reactions register goes into the fresh records. The later passes run
 * over that new set only: AttackCount and DongCha on each caster, BCrit on each caster, and Gedang
 * on each target, in that order.
 */
using BehaviorDesigner.Runtime.Tasks;
using System.Linq;
public class BattleAfterHit : Action {
  public override void OnStart() {
    BattleModel battle = gameObject.GetComponent<BattleVC>().battle;

    var damages = battle.damages;
    // Replacing the dictionary rather than clearing it keeps the finished hit readable through the
    // local, while the FanJi reactions fill the new one.
    battle.damages = new System.Collections.Generic.Dictionary<Role, DamageModel>();
    for (int i = 0; i < damages.Values.Count; i++) {
      DamageModel damage = damages.Values.ElementAt(i);
      // 反击发生在被击中之后，不会再反击
      for (int j = 0; j < damage.targets.Count; j++) {
        DamageTarget target = damage.targets[j];
        target.beCaster.ArmorAction(Skill.ActionTime.FanJi, battle, target);
      }
    }

    // 攻击动作计数
    for (int i = 0; i < battle.damages.Values.Count; i++) {
      DamageModel damage = battle.damages.Values.ElementAt(i);
      // AttackCount runs once per record, so a caster counts one attack however many targets it
      // hits.
      damage.caster.ArmorAction(Skill.ActionTime.AttackCount, battle);
      // 洞察
      for (int j = 0; j < damage.targets.Count; j++) {
        DamageTarget target = damage.targets[j];
        damage.caster.ArmorAction(Skill.ActionTime.DongCha, battle, target);
        damage.caster.BuffAction(Skill.ActionTime.DongCha, battle, target);
      }
    }
    // 防方暴击闪避
    for (int i = 0; i < battle.damages.Values.Count; i++) {
      DamageModel damage = battle.damages.Values.ElementAt(i);
      for (int j = 0; j < damage.targets.Count; j++) {
        DamageTarget target = damage.targets[j];
        // In this path, crit and dodge use BCrit and run on the record's caster, not on each
        // target's caster as at attack start.
        damage.caster.ArmorAction(Skill.ActionTime.BCrit, battle, target);
        damage.caster.BuffAction(Skill.ActionTime.BCrit, battle, target);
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
