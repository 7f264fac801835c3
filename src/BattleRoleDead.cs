/*
 * Resolves deaths after damage. Every role's armor first reacts with Dying. Then each role holding
 * a DyingBuff loses it and, if its Hp is 0 or below, plays the death animation; a dead enemy is
 * also passed to the hero's UpdateTaskEnemy. OnUpdate succeeds only when the Dying reactions
 * registered new damage.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
public class BattleRoleDead : Action {
  private BattleModel battle;
  public override void OnStart() {
    BattleVC vc = gameObject.GetComponent<BattleVC>();
    battle = vc.battle;
    // Cleared first so that the Success check in OnUpdate counts only damage registered by the
    // Dying reactions.
    battle.damages.Clear();

    foreach (Role f in battle.friends) {
      if (f != null) {
        f.ArmorAction(Skill.ActionTime.Dying, battle);
      }
    }
    foreach (Role e in battle.enemys) {
      if (e != null) {
        e.ArmorAction(Skill.ActionTime.Dying, battle);
      }
    }

    foreach (Role f in battle.friends) {
      if (f != null && f.GetActiveBuff(typeof(DyingBuff)) != null) {
        f.RemoveBuff(typeof(DyingBuff));
        if (f.Hp <= 0) {
          vc.FindRoleNode(f).GetComponent<Animator>().Play("RoleDead");
        }
      }
    }
    foreach (Role e in battle.enemys) {
      if (e != null && e.GetActiveBuff(typeof(DyingBuff)) != null) {
        e.RemoveBuff(typeof(DyingBuff));
        if (e.Hp <= 0) {
          vc.FindRoleNode(e).GetComponent<Animator>().Play("RoleDead");
          GameData.Shared.hero.UpdateTaskEnemy(vc.transform, e);
        }
      }
    }
  }
  public override TaskStatus OnUpdate() {
    if (battle.damages.Count > 0) {
      return TaskStatus.Success;
    }
    return TaskStatus.Failure;
  }
}
