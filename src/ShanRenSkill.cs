/// <summary>
/// Rage skill in which YeZhan adds startMp (50) and refreshes the owner's view node. An ACrit with
/// at least 50 Mp and neither ChenMoBuff nor HunmiBuff spends all Mp on one physical hit against
/// each enemy GetConeEnemys returns. Each of those hits carries a new LiuXueBuff.
/// </summary>
public class ShanRenSkill : NuJiSkill {
    int[] damagePer = new int[]{
        70, 80, 90, 100, 110, 120, 130, 140, 150, 160
    };
    Role owner;

    public ShanRenSkill(int level) : base(level) { }

    public override void Init()
    {
        base.Init();
        startMp = 50;
        requestMp = 50;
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
        else if (
            actionTime == ActionTime.ACrit &&
            owner.GetActiveBuff(typeof(ChenMoBuff)) == null &&
            owner.GetActiveBuff(typeof(HunmiBuff)) == null &&
            owner.Mp >= requestMp
        ) {
            owner.Mp = 0;
            foreach (var enemy in battle.GetConeEnemys(owner))
            {
                var value = owner.GetTotalAp() * damagePer[level - 1] / 100;
                // Only a buff already active counts, so a target that is not yet bleeding is not
                // doubled. At level 1, 100 AP gives 70, or 140 on a bleeding target.
                if (enemy.GetActiveBuff(typeof(LiuXueBuff)) != null)
                {
                    // Bleeding targets take double damage before the new bleed is made from the
                    // value.
                    value *= 2;
                }
                var dt = battle.GetDamage(owner).AddTarget(enemy, DamageTarget.Type.Physic, value, "", "Physical", "Attack");
                // Setting deriveFrom marks the hit as coming from this skill, so other skills'
                // checks for a null deriveFrom skip it.
                dt.deriveFrom = this;
                // The bleed per tick is half of a quarter of the hit, e.g. 200 gives 50, lasting 2
                // rounds.
                dt.buff = new LiuXueBuff(name, enemy, value * 50 / 100 / 2, 0, 2);
            }
        }
    }
}
