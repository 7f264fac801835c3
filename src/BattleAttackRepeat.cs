/*
 * Behavior-tree conditional that counts down the current attacker's remaining attacks. It returns
 * Failure while some remain and Success once the count reaches zero, and an active HunmiBuff cuts
 * repeats to one.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine.UI;

public class BattleAttackRepeat : Conditional
{
    public override TaskStatus OnUpdate()
    {
        BattleVC vc = gameObject.GetComponent<BattleVC>();
        //混沌技能
        if(vc.battle.attackTimes > 1 && vc.battle.attacker.GetActiveBuff(typeof(HunmiBuff)) != null)
        {
            vc.battle.attackTimes = 1;
        }
        vc.battle.attackTimes--;
        if (vc.battle.attackTimes != 0)
            return TaskStatus.Failure;
        return TaskStatus.Success;
    }
}
