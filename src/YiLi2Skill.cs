/*
 * Two-phase survival. On YiLi, when the cooldown is full and the owner has no active PiBeiBuff, a
 * lethal hit is clamped to leave 1 HP and isActive is set. At the next BattleRoundEnd, the owner
 * is healed for a share of max HP and given a two-round PiBeiBuff, and the cooldown restarts at 0.
 * Otherwise each round end moves startRound one step toward countRound.
 */
using System;

public class YiLi2Skill : Skill {
    private int startRound;
    private int countRound;
    private bool isActive;
    int[] hpPer = new int[] { 28, 36, 44, 52, 60, 68, 76, 84, 92, 100 };
    int[] hpPer2 = new int[] { 50, 45, 40, 35, 30, 25, 20, 15, 10, 0 };

    public YiLi2Skill(int level) : base(level) { }

    public override void Init() {
        isActive = false;
        this.startRound = 3;
        this.countRound = 3;
    }

    public override String Desc() {
        return String.Format(desc, startRound, countRound, hpPer[(level - 1)], hpPer2[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.BattleRoundEnd) {
            if (this.startRound < this.countRound) {
                this.startRound++;
            }
            if (isActive) {
                // Level 1 with 1000 max HP heals 280; the PiBeiBuff receives 100 minus hpPer2,
                // which is 50 at level 1 and 100 at level 10.
                var value = owner.GetTotalHpMax(true) * hpPer[(level - 1)] / 100;
                var dt = battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.Heal, value, name, "Heal", "");
                dt.buff = new PiBeiBuff(owner, 100 - hpPer2[(level - 1)], 2);
                isActive = false;
                // The reset happens here rather than at clamping, so every lethal hit in the same
                // round is clamped before the cooldown starts.
                startRound = 0;
            }
        }
        else if (actionTime == ActionTime.YiLi) {
            if (startRound == countRound && owner.GetActiveBuff(typeof(PiBeiBuff)) == null) {
                if (target.canTriggerSkill(owner, false, DamageTarget.Type.Xuruo)) {
                    // The limit is one below current HP, so a 900 hit on 600 HP becomes 599.
                    var value = target.beCaster.Hp - 1;
                    if (target.value > value) {
                        target.value = value;
                        // Several lethal hits in one round are each clamped, but they add only a
                        // single tip entry.
                        if (!isActive) {
                            battle.GetDamage(owner).AddTipTarget(owner, name);
                            isActive = true;
                        }
                    }
                    UnityEngine.Debug.Log(owner.name + " 施放技能 " + Title());
                }
            }
        }
    }
}
