/*
 * On RoundStart or MouLue, unless the owner has an active ChenMoBuff or HunmiBuff, heals the
 * friends returned by GetMinPerHpFriends, which is two at every level. Each gets a flat amount
 * plus a share of the owner's total AP, and then control passes to TryMouLue.
 */
using System;

class Zhiliao2Skill : Skill {
    int[] numValue = new int[] { 2, 2, 2, 2, 2, 2, 2, 2, 2, 2 };
    private int[] value = new int[] { 25, 50, 80, 115, 155, 200, 250, 305, 365, 430 };
    private int[] perValue = new int[] { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50 };
    public Zhiliao2Skill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(this.desc, numValue[(level - 1)], value[(level - 1)], this.perValue[(this.level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.RoundStart || actionTime == ActionTime.MouLue) {
            if (owner.GetActiveBuff(typeof(ChenMoBuff)) == null && owner.GetActiveBuff(typeof(HunmiBuff)) == null) {
                UnityEngine.Debug.Log(String.Format("{0} 施放技能 {1}", owner.name, Title()));
                var dm = battle.GetDamage(owner);
                var roles = battle.GetMinPerHpFriends(owner, numValue[(level - 1)]);
                foreach (var item in roles) {
                    // Level 3 with 400 AP gives 80 + 400*15/100 = 140, and every target gets the
                    // same amount.
                    var value = this.value[(level - 1)] + owner.GetTotalAp() * this.perValue[(this.level - 1)] / 100;
                    dm.AddTarget(item, DamageTarget.Type.Heal, value);
                }

                // Called for both action times, after the heals are queued.
                TryMouLue(actionTime, owner, battle, target);
            }
        }
    }
}
