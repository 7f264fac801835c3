/// <summary>
/// Rage skill in which YeZhan adds startMp (40). An ACrit with at least 80 Mp and no ChenMoBuff or
/// HunmiBuff spends all Mp on one magic hit at the current target, scaled by the realm gap. The hit
/// also carries a LiuXueBuff with a fixed name, built from the final value.
/// </summary>
public class YanBaoShuSkill : NuJiSkill {
    int[] damagePer = new int[]{
        180, 200, 220, 240, 260, 280, 300, 320, 340, 360
    };
    Role owner;

    public YanBaoShuSkill(int level) : base(level) { }

    public override void Init()
    {
        base.Init();
        startMp = 40;
        requestMp = 80;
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
            var enemy = target.beCaster;
            var value = owner.GetTotalAp() * damagePer[level - 1] / 100;
            // Only a higher realm scales damage. A gap of 2 multiplies it by 4. Equal or lower
            // realm leaves it unchanged.
            if (owner.Realm > enemy.Realm)
            {
                // A gap of 1 doubles the hit and a gap of 3 multiplies it by 6. With 100 AP at
                // level 1 and a gap of 2, the hit is 180 * 4 = 720 and the buff gets 180.
                value *= 2 * (owner.Realm - enemy.Realm);
            }
            var dt = battle.GetDamage(owner).AddTarget(enemy, DamageTarget.Type.Magic, value, "", "Physical", "Attack");
            dt.deriveFrom = this;
            dt.buff = new LiuXueBuff("燃烧", enemy, value * 50 / 100 / 2, 0, 2);
        }
    }
}
