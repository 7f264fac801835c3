/*
 * On AttackCount, adds a ZhanYiBuff to the owner through a tip entry each time. It does so while
 * no active ZhanYiBuff exists or while its layerNum is still below maxLayer.
 */
using System;

class ZhanYiSkill : Skill {
    private int[] value = new int[] { 20, 50, 90, 140, 200, 270, 350, 440, 540, 650 };
    private int maxLayer = 20;
    public ZhanYiSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, value[(level - 1)], maxLayer);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.AttackCount) {
            // Uses the same layer cap as ShengNuSkill, but counts attacks and has no
            // canTriggerSkill check.
            var buff = owner.GetActiveBuff(typeof(ZhanYiBuff));
            if (buff == null || buff.layerNum < maxLayer) {
                battle.GetDamage(owner).AddTipTarget(owner, name).buff = new ZhanYiBuff(owner, value[(level - 1)]);
            }
        }
    }
}
