/*
 * On CalDamage, each qualifying heal not derived from another skill adds a ShengNuBuff to the
 * owner through a tip entry. This stops once the active buff reaches maxLayer layers.
 */
using System;

class ShengNuSkill : Skill {
    private int[] value = new int[] { 20, 50, 90, 140, 200, 270, 350, 440, 540, 650 };
    private int maxLayer = 20;
    public ShengNuSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, value[(level - 1)], maxLayer);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.CalDamage) {
            // deriveFrom is null only for heals that are not tagged by a skill, so the heals
            // XixueSkill tags add no layer.
            if (target.deriveFrom == null) {
                if (target.canTriggerSkill(owner, false, DamageTarget.Type.Heal)) {
                    var buff = owner.GetActiveBuff(typeof(ShengNuBuff));
                    if (buff == null || buff.layerNum < maxLayer) {
                        battle.GetDamage(owner).AddTipTarget(owner, name).buff = new ShengNuBuff(owner, value[(level - 1)]);
                    }
                }
            }
        }
    }
}
