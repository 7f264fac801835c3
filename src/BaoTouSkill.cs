/// <summary>
/// Rage skill that adds startMp (0 here) to the owner's Mp at YeZhan and, at an ACrit with at least
/// 45 Mp, spends all of it on one extra forced-crit physical hit for each enemy GetMinHpEnemys
/// returns. Init sets both Mp values after base.Init, and Action caches the owner so Desc can show
/// live Mp.
/// </summary>
public class BaoTouSkill : NuJiSkill {
    int[] damagePer = new int[]{
        180, 200, 220, 240, 260, 280, 300, 320, 340, 360
    };
    Role owner;

    public BaoTouSkill(int level) : base(level) { }

    public override void Init()
    {
        base.Init();
        startMp = 0;
        requestMp = 45;
    }

    public override string Desc() {
        // Before the first Action call, owner is null and the text shows startMp instead; a level
        // outside 1 to 10 throws on the array index.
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
        else if (actionTime == ActionTime.ACrit && owner.Mp >= requestMp)
        {
            owner.Mp = 0;
            foreach (var enemy in battle.GetMinHpEnemys(owner))
            {
                // Each lowest-HP enemy takes an extra forced-crit hit, e.g. 100 AP at level 1
                // gives 180.
                var value = owner.GetTotalAp() * damagePer[level - 1] / 100;
                battle.GetDamage(owner).AddTarget(enemy, DamageTarget.Type.Physic, value, name, "Shoot", "Attack").isCrit = true;
            }
        }
    }
}
