/*
 * Summons a scaled copy of the owner into an empty or dead slot on the owner's own side.
 * startRound counts battle rounds since the last summon and is capped at countRound. At RoundStart
 * or MouLue, if the counter is full and the owner has neither ChenMoBuff nor HunmiBuff, the clone
 * is built and placed, and the counter restarts. If no slot is free, nothing happens and the
 * counter stays full. Clones carry the "Cloner" race tag, so their copy of this skill returns
 * immediately.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 分身 每3回合在己方空位召唤一个属性为自身N%的分身
/// </summary>
public class FenShenSkill : Skill
{
    BattleModel battle;
    /// <summary>
    /// Rounds since the last summon. Init sets it equal to countRound, so a summon can happen at
    /// the first RoundStart.
    /// </summary>
    int startRound;
    int countRound;

    /// <summary>
    /// Percent applied to the clone's HP and attack and to those of its weapon and armor.
    /// </summary>
    int[] attPer = { 40, 45, 50, 55, 60, 65, 70, 75, 80, 85 };

    public FenShenSkill(int level) : base(level)
    {
    }

    public override void Init()
    {
        startRound = 3;
        countRound = 3;
    }

    public override string Desc()
    {
        return string.Format(desc, attPer[level - 1], startRound, countRound);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        // 克隆体不能分身
        if (owner.GetRelateId("Race") == "Cloner")
        {
            // This check runs before any branch, so a clone's copy of the skill neither counts
            // rounds nor summons.
            return;
        }
        if (actionTime == ActionTime.BattleRoundEnd)
        {
            // Capping at countRound keeps the equality check below reachable even if several
            // rounds pass without a summon.
            if (startRound < countRound)
            {
                startRound++;
            }
        }
        else if (actionTime == ActionTime.RoundStart || actionTime == ActionTime.MouLue)
        {
            if (startRound == countRound)
            {
                // 未被陈默、魅惑
                if (owner.GetActiveBuff(typeof(ChenMoBuff)) == null && owner.GetActiveBuff(typeof(HunmiBuff)) == null)
                {
                    Debug.Log(owner.name + " 施放技能 " + Title());
                    List<int> freeIndexes = new List<int>();
                    // This is the owner's own side, since the clone takes a slot among allies.
                    Role[] ownSide = battle.isFriend(owner) ? battle.friends : battle.enemys;
                    for (int i = 0; i < ownSide.Length; i++)
                    {
                        Role r = ownSide[i];
                        // A null slot or a slot whose role has Hp <= 0 counts as free, so a dead
                        // ally can be overwritten by the clone.
                        if (r == null || r.Hp <= 0)
                        {
                            freeIndexes.Add(i);
                        }
                    }
                    if (freeIndexes.Count > 0)
                    {
                        // Picks one of the free slots at random.
                        int rand = RandomUtil.Rand(0, freeIndexes.Count);
                        int index = freeIndexes[rand];
                        Role clone = owner.Clone();
                        // This tag is what the check at the top of Action reads, which stops the
                        // clone from summoning.
                        clone.UpdateRelate("Race", "Cloner");
                        battle.UpdateRelateSkill(clone, battle.isFriend(owner) ? battle.friendRelates : battle.enemyRelates);
                        clone.name = owner.name + "分身";
                        // Example: HpMax 10000 and Ap 800 at level 1 (40) become 4000 and 320,
                        // using integer division.
                        clone.HpMax = clone.HpMax * attPer[level - 1] / 100;
                        clone.Ap = clone.Ap * attPer[level - 1] / 100;
                        // Weapon and armor stats are scaled only when the item is present.
                        if (clone.weapon != null)
                        {
                            clone.weapon.Hp = clone.weapon.Hp * attPer[level - 1] / 100;
                            clone.weapon.Ap = clone.weapon.Ap * attPer[level - 1] / 100;
                        }
                        if (clone.armor != null)
                        {
                            clone.armor.Hp = clone.armor.Hp * attPer[level - 1] / 100;
                            clone.armor.Ap = clone.armor.Ap * attPer[level - 1] / 100;
                        }
                        // Set after all scaling, so the clone starts at its reduced full HP, with
                        // no Mp.
                        clone.Hp = clone.GetTotalHpMax();
                        clone.Mp = 0;
                        // The clone replaces the slot on the owner's side and is added to that
                        // side's dps list.
                        if (battle.isFriend(owner))
                        {
                            battle.friends[index] = clone;

                            battle.dpsFriends.Add(clone);
                        }
                        else
                        {
                            battle.enemys[index] = clone;
                            battle.dpsEnemys.Add(clone);
                        }
                        battle.needRefreshAllRole = true;
                        // Queues a zero-value Desc entry on the clone under this skill's name.
                        battle.GetDamage(owner).AddTarget(clone, DamageTarget.Type.Desc, 0, name, "Heal");
                        TryMouLue(actionTime, owner, battle, target, null);
                        // With countRound at 3, three BattleRoundEnd events bring the counter back
                        // to full.
                        startRound = 0;
                    }

                }

            }
        }
    }
}
