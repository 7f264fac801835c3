/// <summary>
/// Rage skill in which YeZhan adds startMp (15). At an ACrit with at least 30 Mp and no ChenMoBuff
/// or HunmiBuff, a target at or under killPer percent health takes true damage equal to its current
/// Hp, and the owner keeps 20 Mp. Otherwise the owner pays all its Mp for a physical hit based on
/// its own max health.
/// </summary>
public class ZhanShaSkill : NuJiSkill {
    int[] damagePer = new int[]{
        37, 44, 51, 58, 65, 72, 79, 86, 93, 100
    };
    /// <summary>
    /// The execute threshold is the same 35 at every level.
    /// </summary>
    int killPer = 35;
    Role owner;

    public ZhanShaSkill(int level) : base(level) { }

    public override void Init()
    {
        base.Init();
        startMp = 15;
        requestMp = 30;
    }

    public override string Desc() {
        return string.Format(desc, owner==null?startMp:owner.Mp, requestMp, damagePer[level - 1], killPer);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        this.owner = owner;
        if (actionTime == ActionTime.YeZhan)
        {
            owner.Mp += startMp;
            battle.vc.FindRoleNode(owner).GetComponent<BattleRoleVC>().Refresh();
        }
        else if (
            actionTime == ActionTime.ACrit &&
            owner.GetActiveBuff(typeof(ChenMoBuff)) == null &&
            owner.GetActiveBuff(typeof(HunmiBuff)) == null &&
            owner.Mp >= requestMp
        ) {
            // Execute: at or below 35% HP, true damage equal to the remaining HP, refunding to 20
            // rage (30 - 10).
            if (target.beCaster.Hp * 100 / target.beCaster.GetTotalHpMax(true) <= killPer)
            {
                // Keeping 20 leaves the owner 10 Mp short of requestMp, so it cannot execute again
                // until it gains at least 10 more.
                owner.Mp = requestMp - 10;
                var shanghai = target.beCaster.Hp;
                battle.GetDamage(owner).AddTarget(target.beCaster, DamageTarget.Type.Truth, shanghai, name, "Magic", "Attack");
            }
            else
            {
                owner.Mp = 0;
                // Otherwise this uses the owner's max HP, not AP. With 1000 max HP at level 1 it
                // deals 370.
                var value = owner.GetTotalHpMax(true) * damagePer[level - 1] / 100;
                battle.GetDamage(owner).AddTarget(target.beCaster, DamageTarget.Type.Physic, value, name, "Physical", "Attack");
            }
        }
    }
}
