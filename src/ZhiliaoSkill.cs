/*
 * Single-target form of Zhiliao2Skill. On RoundStart or MouLue, unless the owner has an active
 * ChenMoBuff or HunmiBuff, it heals the one friend that GetMinPerHpFriends returns for a flat
 * amount plus a share of total AP, then calls TryMouLue.
 */
using System;

class ZhiliaoSkill : Skill {
    private int[] value = new int[] { 30, 70, 120, 180, 250, 330, 420, 520, 630, 750 };
    private int[] perValue = new int[] { 8, 16, 24, 32, 40, 48, 56, 64, 72, 80 };
    public ZhiliaoSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, value[(level - 1)], perValue[(level - 1)]);
    }
    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.RoundStart || actionTime == ActionTime.MouLue) {
            // If either buff is active, nothing is healed and TryMouLue is not called.
            if (owner.GetActiveBuff(typeof(ChenMoBuff)) == null && owner.GetActiveBuff(typeof(HunmiBuff)) == null) {
                UnityEngine.Debug.Log(String.Format("{0} 施放技能 {1}", owner.name, Title()));
                var dm = battle.GetDamage(owner);
                var roles = battle.GetMinPerHpFriends(owner, 1);
                foreach (var item in roles) {
                    // Level 2 with 500 AP gives 70 + 500*16/100 = 150.
                    var value = this.value[(level - 1)] + owner.GetTotalAp() * this.perValue[(level - 1)] / 100;
                    dm.AddTarget(item, DamageTarget.Type.Heal, value);
                }
                TryMouLue(actionTime, owner, battle, target);
            }
        }
    }
}
