/*
 * Every countRound battle rounds, revives one dead ally that has no ChaoDuBuff. It queues a heal
 * worth a level percent of that ally's max HP, marked as derived, sets the ally's HP to 1 and
 * re-enables its scene node. curRound counts rounds since the last revive and is capped at
 * countRound. Like the other cast skills, it needs the owner to have neither ChenMoBuff nor
 * HunmiBuff.
 */
using System;
using UnityEngine;

/// <summary>
/// 复活 每3回合复活1名死亡的己方武将，生命值为其生命上限的N%
/// </summary>
public class FuhuoSkill : Skill
{
    int startRound = 3;
    int countRound = 3;
    int[] hpPer = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
    /// <summary>
    /// Init sets this to startRound, 3, so a revive is possible at the first round start.
    /// </summary>
    int curRound;

    public FuhuoSkill(int level) : base(level)
    {
    }

    public override void Init()
    {
        curRound = startRound;
    }

    public override string Desc()
    {
        return string.Format(desc, curRound, countRound, hpPer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.BattleRoundEnd)
        {
            // Capping keeps the equality check reachable after extra rounds pass.
            if (curRound < countRound)
            {
                curRound++;
            }
        }
        else if (actionTime == ActionTime.RoundStart || actionTime == ActionTime.MouLue)
        {
            if (curRound == countRound)
            {
                // 未被陈默、魅惑
                if (owner.GetActiveBuff(typeof(ChenMoBuff)) == null && owner.GetActiveBuff(typeof(HunmiBuff)) == null)
                {
                    DamageModel damage = battle.GetDamage(owner);
                    // The dead allies are tried in order, up to 6 of them, and only the first
                    // without ChaoDuBuff is revived.
                    foreach (var e in battle.GetDeadFriends(owner, 6))
                    {
                        // 遇见超度的情况不复活
                        if (e.GetActiveBuff(typeof(ChaoDuBuff)) == null)
                        {
                            // Example: max HP 6000 at level 3 queues a heal of 1800.
                            damage.AddTarget(e, DamageTarget.Type.Heal, e.GetTotalHpMax() * hpPer[level - 1] / 100, name, "Heal").deriveFrom = this;
                            // HP of 1 makes the role count as alive right away; for example,
                            // FenShenSkill treats Hp <= 0 as a free slot.
                            e.Hp = 1;
                            var node = battle.vc.FindRoleNode(e);
                            // Turning the GameObject off and then on runs its components' disable
                            // and enable callbacks again.
                            node.gameObject.SetActive(false);
                            node.gameObject.SetActive(true);
                            Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));

                            TryMouLue(actionTime, owner, battle, target, null);

                            // Resetting and breaking limits each cast to one revive. If every dead
                            // ally has ChaoDuBuff, the counter stays full and the skill retries on
                            // the next trigger.
                            curRound = 0;
                            break;
                        }

                    }
                }

            }
        }
    }
}
