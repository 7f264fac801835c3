/// <summary>
/// Describes one hit, heal, shield or tip aimed at beCaster. The Type values are bit flags, and the
/// later names are unions or aliases of them used as trigger masks.
/// </summary>
public class DamageTarget
{
    public enum Type
    {
        None = 0,
        Physic = 0x01,
        Magic = 0x02,
        Truth = 0x04,
        DOT = 0x08,
        Heal = 0x010,
        Desc = 0x020,
        Tip = 0x40,//给beCaster显示提示信息
        Hudun = 0x080,
        Attack = Physic | Magic,//直接攻击
        Crit = Attack,
        FanJi = Attack,
        Gedang = Physic | Magic | Truth,
        All = Physic | Magic | Truth | DOT,//任何伤害
        ChaoDu = All,
        HudunAbsorb = All,
        YiLi = All,
        Xuruo = All,
        Weak = Xuruo,
        Ranged = Physic,//远程攻击另看effect是否为Shoot
        Shoot = Ranged,
    }
    public bool isCrit = false;//暴击
    public Skill deriveFrom;
    public int penPer = 0;
    public Role caster;
    public Role beCaster;
    public Type type = Type.Physic;
    public int value;
    public int hudunValue;
    public string desc = "";
    public string tip = "";
    public string action = "Attack";
    public string effect = "Physical";
    public Buff buff;
    public void UpdateValue(int percent)
    {
        // Integer scaling truncates: 150 at 30 percent becomes 45, and 7 at 50 percent becomes 3.
        value = value * percent / 100;
    }
    //是否满足条件
    public bool canTriggerSkill(Role owner, bool roundCheck, Type triggerType)
    {
        bool matches = false;
        if(roundCheck)
        {
            matches = caster == owner;
        }
        else
        {
            matches = beCaster == owner;
        }
        if(matches)
        {
            // Matches when any flag overlaps. Trigger Attack (Physic|Magic, 3) accepts a Magic hit
            // (2) but not a Truth hit (4), and None never matches.
            matches = (((int)triggerType) & ((int)type)) > 0;
        }
        return matches;
    }
}
