/*
 * Runs the BattleStart armor effects of every friend and enemy once. On each update it reports
 * Success while damage records exist, so damage those effects register can be acted on.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
public class BattleStart : Action {
  private BattleModel battle;
  /// <summary>
  /// Keeps the effects from running again on later OnUpdate calls; OnStart does not reset it, so
  /// they run once for each task instance.
  /// </summary>
  public bool hadStart = false;
  public override void OnStart() {
    BattleVC vc = gameObject.GetComponent<BattleVC>();
    battle = vc.battle;
    battle.damages.Clear();
  }
  public override TaskStatus OnUpdate() {
    if(hadStart == false) {
      hadStart = true;
      foreach (Role f in battle.friends) {
        if (f != null) {
          f.ArmorAction(Skill.ActionTime.BattleStart, battle);
        }
      }
      foreach (Role enemy in battle.enemys) {
        if (enemy != null) {
          enemy.ArmorAction(Skill.ActionTime.BattleStart, battle);
        }
      }
    } 
    if (battle.damages.Count > 0) {
      return TaskStatus.Success;
    }
    return TaskStatus.Failure;
  }
}
