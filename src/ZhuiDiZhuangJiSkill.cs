/// <summary>
/// Rage skill in which YeZhan adds startMp (50). An ACrit with at least 100 Mp and no ChenMoBuff or
/// HunmiBuff spends all Mp on one magic hit, sized from the owner's max health, against each enemy
/// GetCrossEnemys returns.
/// </summary>
public class ZhuiDiZhuangJiSkill : NuJiSkill {
    int[] damagePer = new int[]{
        30, 35, 40, 45, 50, 55, 60, 65, 70, 75
    };
    Role owner;

    public ZhuiDiZhuangJiSkill(int level) : base(level) { }

    public override void Init()
    {
        base.Init();
        startMp = 50;
        requestMp = 100;
    }

    public override string Desc() {
        return string.Format(desc, owner==null?startMp:owner.Mp, requestMp, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        // The owner is cached on every call, even one that changes nothing, so Desc shows live Mp.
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
            var targets = battle.GetCrossEnemys(owner);
            // This is computed once, outside the loop, so every target takes the same amount; 2000
            // max health at level 1 gives 600.
            var value = owner.GetTotalHpMax(true) * damagePer[level - 1] / 100;
            foreach (var t in targets)
            {
                // deriveFrom marks these hits so other skills skip them. Each one also stuns.
                var dt = battle.GetDamage(owner).AddTarget(t, DamageTarget.Type.Magic, value, "", "Magic", "Attack");
                dt.deriveFrom = this;
                dt.buff = new HunmiBuff(t, 1);
            }
        }
    }
}
