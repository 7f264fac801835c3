/// <summary>
/// Rage skill in which YeZhan adds startMp (50). An ACrit with at least 60 Mp and no ChenMoBuff or
/// HunmiBuff spends all Mp, sets hadTrigger, adds two attacks and shows a tip. Until BattleRoundEnd
/// clears hadTrigger, underived physical hits get the damagePer update, and every non-positive buff
/// offered at AddBuff is cancelled with an immunity tip.
/// </summary>
public class TianShenXiaFanSkill : NuJiSkill {
    int[] damagePer = new int[]{
        70, 80, 90, 100, 110, 120, 130, 140, 150, 160
    };
    bool hadTrigger;
    Role owner;

    public TianShenXiaFanSkill(int level) : base(level) { }

    public override void Init()
    {
        base.Init();
        startMp = 50;
        requestMp = 60;
        // Resetting the flag here means a reused skill starts idle rather than in the triggered
        // state.
        hadTrigger = false;
    }

    public override string Desc() {
        return string.Format(desc, owner==null?startMp:owner.Mp, requestMp, damagePer[level - 1]);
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
                hadTrigger = true;
                battle.attackTimes += 2;
                battle.GetDamage(owner).AddTipTarget(owner, name);
            }
            // This check follows the trigger block, so the triggering hit itself is boosted.
            if (
                hadTrigger &&
                target.deriveFrom == null &&
                target.canTriggerSkill(owner, true, DamageTarget.Type.Physic)
            ) {
                target.UpdateValue(damagePer[level - 1]);
            }
        }
        else if (actionTime == ActionTime.AddBuff)
        {
            // target.buff is read with no null check, so an AddBuff call must carry a buff.
            if (
                hadTrigger &&
                !target.buff.isPositive
            ) {
                target.buff = null;
                battle.GetDamage(owner).AddTipTarget(owner, "免疫");
            }
        }
        else if (actionTime == ActionTime.BattleRoundEnd)
        {
            hadTrigger = false;
        }
    }
}
