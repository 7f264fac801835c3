/*
 * Base for the battle buffs: subclasses override the text, the effect id and Action, which takes
 * an action time. Most subclasses count round down, and a negative round never reaches 0.
 */
using System;

public class Buff
{
    /// <summary>
    /// Update and Multiple are aliases with the same values as Replace and With.
    /// </summary>
    public enum AddType
    {
        Replace,
        Overlap,
        With,
        Update = Replace,
        Multiple = With,
    }
    public int round = 1, layerNum = 1;
    public Role owner = null;
    public AddType type = AddType.Replace;
    public bool isActive = true, isPositive = true;
    public bool isPassiv = false;
    public int hp = 0, hpPer = 0, ap = 0, apPer = 0;

    public virtual string Name()
    {
        return "";
    }

    public virtual string Desc()
    {
        return "";
    }

    public virtual string GetEffectId()
    {
        return "";
    }

    public virtual void Finish()
    {
        isActive = false;
    }

    public virtual void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {

    }
}
