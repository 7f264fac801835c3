/*
 * Collects each result one caster produces in an action as DamageTarget entries. Each Add method
 * stamps the caster and appends to targets, so BattlePlayEffect replays them in insertion order.
 */
using System.Collections.Generic;

public class DamageModel
{
    public enum AttackType
    {
        Physic, Shoot, Magic
    }

    public Role caster;
    public List<DamageTarget> targets = new List<DamageTarget>();
    public AttackType attackType;

    public DamageTarget AddAttackTarget(Role role, int value)
    {
        DamageTarget target = new DamageTarget();
        target.caster = caster;
        target.beCaster = role;
        // attackType sets both fields. Magic gives Magic type and the Magic effect, Shoot gives
        // Physic type with the Shoot effect, and Physic gives Physic type with the Physical
        // effect.
        target.type = attackType == AttackType.Magic ? DamageTarget.Type.Magic : DamageTarget.Type.Physic;
        target.value = value;
        target.desc = "";
        target.effect = attackType == AttackType.Physic ? "Physical" : attackType == AttackType.Shoot ? "Shoot" : "Magic";
        target.action = "Attack";
        target.tip = "";
        targets.Add(target);
        return target;
    }
    public DamageTarget AddTarget(Role role, DamageTarget.Type type, int value, string desc = "", string effect = "Physical", string action = "Attack")
    {
        DamageTarget target = new DamageTarget();
        target.caster = caster;
        target.beCaster = role;
        target.type = type;
        target.value = value;
        target.desc = desc;
        target.effect = effect;
        target.action = action;
        target.tip = "";
        targets.Add(target);
        return target;
    }
    public DamageTarget AddTipTarget(Role role, string tip,  string effect = "", string action = "")
    {
        DamageTarget target = new DamageTarget();
        target.caster = caster;
        target.beCaster = role;
        // Tip entries carry value 0 and keep desc at its default. With the default empty effect,
        // they show only the tip text.
        target.type = DamageTarget.Type.Tip;
        target.value = 0;
        target.effect = effect;
        target.action = action;
        target.tip = tip;
        targets.Add(target);
        return target;
    }
}
