/*
 * Picks this turn's attacker from friends or enemies at attackIndex, according to isFriendRound.
 * It returns Failure when that slot is null or at 0 Hp or below.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
public class BattleFindAttacker : Action {
  private BattleVC vc;
  public override void OnStart() {
    vc = gameObject.GetComponent<BattleVC>();
  }
  public override TaskStatus OnUpdate() {
    BattleModel battle = vc.battle;
    Role[] roles = battle.isFriendRound ? battle.friends : battle.enemys;
    Role role = roles[battle.attackIndex];
    if (role != null && role.Hp > 0) {
      battle.attacker = role;
      return TaskStatus.Success;
    }
    return TaskStatus.Failure;
  }
}
