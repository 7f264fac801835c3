/// <summary>
/// Rage skill with a per-round state. YeZhan adds startMp (50). An ACrit with at least 100 Mp and
/// no ChenMoBuff or HunmiBuff spends all Mp, sets hadTrigger, adds two attacks and shows a tip.
/// While hadTrigger holds, underived physical hits get the damagePer update and Gedang rolls can
/// dodge at 70 minus penPer. BattleRoundEnd clears the flag, and Init resets it along with the Mp
/// values.
/// </summary>
public class MiaoJiSkill : NuJiSkill {
    int[] damagePer = new int[]{
        70, 80, 90, 100, 110, 120, 130, 140, 150, 160
    };
    int triggerPer = 70;
    bool hadTrigger;
    Role owner;

    public MiaoJiSkill(int level) : base(level) { }

    public override void Init()
    {
        base.Init();
        startMp = 50;
        requestMp = 100;
        hadTrigger = false;
    }

    public override string Desc() {
        return string.Format(desc, owner==null?startMp:owner.Mp, requestMp, damagePer[level - 1], triggerPer);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        this.owner = owner;
        if (actionTime == ActionTime.YeZhan)
        {
            owner.Mp += startMp;
            battle.vc.FindRoleNode(owner).GetComponent<BattleRoleVC>().Refresh();
        }
        else if (actionTime == ActionTime.ACrit)
        {
            if (
                owner.GetActiveBuff(typeof(ChenMoBuff)) == null &&
                owner.GetActiveBuff(typeof(HunmiBuff)) == null &&
                owner.Mp >= requestMp
            ) {
                owner.Mp = 0;
                // hadTrigger stays on until BattleRoundEnd, so the extra attacks and dodges all
                // benefit.
                hadTrigger = true;
                battle.attackTimes += 2;
                battle.GetDamage(owner).AddTipTarget(owner, name);
            }
            // This check comes after the trigger block in the same call, so the hit that spent the
            // Mp is already boosted.
            if (
                hadTrigger &&
                target.deriveFrom == null &&
                target.canTriggerSkill(owner, true, DamageTarget.Type.Physic)
            ) {
                target.UpdateValue(damagePer[level - 1]);
            }
        }
        else if (actionTime == ActionTime.Gedang)
        {
            if (
                hadTrigger &&
                target.canTriggerSkill(owner, false, DamageTarget.Type.Physic) &&
                RandomUtil.Rand(0, 100) < triggerPer - target.penPer
            ) {
                target.type = DamageTarget.Type.Desc;
                target.UpdateValue(0);
                target.desc = "<color=yellow>闪避</color>";
            }
        }
        else if (actionTime == ActionTime.BattleRoundEnd)
        {
            hadTrigger = false;
        }
    }
}
