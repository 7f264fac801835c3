/// <summary>
/// Rage skill whose rage is granted at YeZhan rather than Init. At RoundStart, with rage at
/// requestMp and neither ChenMoBuff nor HunmiBuff, it spends all rage, adds 4 to battle.attackTimes
/// and sets hadTrigger. Until RoundEnd clears it, each ACrit entry with no deriveFrom that passes
/// canTriggerSkill for Physic gets perValue passed to UpdateValue and is marked Shoot, the effect
/// XinYueSkill's parry checks. Desc shows live rage once owner is cached.
/// </summary>
public class ZhuanZhuSkill : NuJiSkill {
    int[] perValue = new int[]{
        30, 35, 40, 45, 50, 55, 60, 65, 70, 75
    };
    Role owner;
    bool hadTrigger;
    public ZhuanZhuSkill(int level) : base(level) { }

    public override void Init()
    {
        base.Init();
        startMp = 40;
        requestMp = 80;
        hadTrigger = false;
    }

    public override string Desc() {
        return string.Format(desc, owner==null?startMp:owner.Mp, requestMp, perValue[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        this.owner = owner;
        if (actionTime == ActionTime.YeZhan)
        {
            owner.Mp += startMp;
            battle.vc.FindRoleNode(owner).GetComponent<BattleRoleVC>().Refresh();
        }
        else if (actionTime == ActionTime.RoundStart)
        {
            if (
                owner.GetActiveBuff(typeof(ChenMoBuff)) == null &&
                owner.GetActiveBuff(typeof(HunmiBuff)) == null &&
                owner.Mp >= requestMp
            ) {
                owner.Mp = 0;
                hadTrigger = true;
                battle.attackTimes += 4;
            }
        }
        else if (actionTime == ActionTime.ACrit)
        {
            if (
                hadTrigger &&
                target.deriveFrom == null &&
                target.canTriggerSkill(owner, true, DamageTarget.Type.Physic)
            ) {
                target.UpdateValue(perValue[level - 1]);
                target.effect = "Shoot";
            }
        }
        else if (actionTime == ActionTime.RoundEnd)
        {
            hadTrigger = false;
        }
    }
}
