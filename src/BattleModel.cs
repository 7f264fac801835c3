/*
 * Holds the state of one battle and answers every targeting question for it. Each side is an array
 * of Role slots, and isFriend decides which array is a role's own and which is the opposing one,
 * so every selector works for either side. The shape selectors start from GetDefaultEnemys and
 * then add slots from fixed index maps. Those maps treat slots 0–2 and 3–5 as two groups of three
 * that share columns by index % 3. Each action records per-caster results in damages through
 * GetDamage, which BattlePlayEffect reads, while UpdateDps keeps running totals per role.
 */
using System.Collections.Generic;

public class BattleModel
{
    public BattleVC vc;
    public bool isGiveUp;//自己是否投降
    public bool isWin;//自己是否胜利
    public bool isSkip;//是否跳过战斗
    public Role[] friends;
    public Role[] enemys;
    public bool isFriendRound = true;//我方每人都出一次手
    public int attackIndex;
    public Role attacker;

    /// <summary>
    /// Remaining attacks for the current attacker. BattleAttackRepeat decrements it on each check
    /// and reports Success only when it reaches zero.
    /// </summary>
    public int attackTimes = 1;
    public int roundNum = 1;
    public bool needRefreshAllRole = false;//需要刷新所有角色（出场技能，召唤技能..等等）
    /// <summary>
    /// Per-caster results of the current action, keyed by the acting role. GetDamage fills it
    /// lazily, and BattlePlayEffect walks it to draw effects and numbers.
    /// </summary>
    public Dictionary<Role, DamageModel> damages = new Dictionary<Role, DamageModel>();

    public DamageModel GetDamage(Role role)
    {
        if (damages.ContainsKey(role))
        {
            return damages[role];
        }
        else
        {
            DamageModel model = new DamageModel();
            model.caster = role;
            // The new model is stored before ArmorAction runs. If that SetAttackType hook calls
            // GetDamage for the same role, it gets this model back instead of creating another,
            // and the hook runs only on creation, never on later lookups.
            damages[role] = model;
            role.ArmorAction(Skill.ActionTime.SetAttackType, this, null);
            return model;
        }
    }

    //记录攻击技能的伤害情况
    public Dictionary<Role, DpsModel> dpses = new Dictionary<Role, DpsModel>();
    /// <summary>
    /// Both caster and beCaster get a DpsModel entry whatever the type, and as dictionary keys they
    /// must be non-null. For a 120-point Magic hit from A on B, A.damage and B.suffer each grow by
    /// 120. A Heal adds only to the caster's heal, and Tip, Desc and Hudun entries add nothing.
    /// </summary>
    public void UpdateDps(DamageTarget target)
    {
        if (!dpses.ContainsKey(target.caster))
            dpses.Add(target.caster, new DpsModel()); 
        if (!dpses.ContainsKey(target.beCaster))
            dpses.Add(target.beCaster, new DpsModel());
        
        if (target.type == DamageTarget.Type.Physic
            || target.type == DamageTarget.Type.Magic
            || target.type == DamageTarget.Type.Truth
            || target.type == DamageTarget.Type.DOT)
        {
            dpses[target.caster].damage += target.value;
            dpses[target.beCaster].suffer += target.value;
        }
        else if (target.type == DamageTarget.Type.Heal)
        {
            dpses[target.caster].heal += target.value;
        }
    }

    //找出能激活的CustomRelate
    public List<Role> dpsFriends = new List<Role>();
    public List<Role> dpsEnemys = new List<Role>();
    /// <summary>
    /// Maps a relate code to the roles that carry it. UpdateRelateSkill passes the length of that
    /// list to RelateSkill as the count.
    /// </summary>
    public Dictionary<string, List<Role>> friendRelates = new Dictionary<string, List<Role>>();
    public Dictionary<string, List<Role>> enemyRelates = new Dictionary<string, List<Role>>();
    /// <summary>
    /// Rebuilds role.relateSkills from scratch. For each relate code the role holds, a skill is
    /// added only when the code is a key in relates, the relate's skill is not an empty string and
    /// RelateSkill returns non-null for the number of roles listed under that code.
    /// </summary>
    public void UpdateRelateSkill(Role role, Dictionary<string, List<Role>> relates)
    {
        role.relateSkills.Clear();
        foreach (var code in role.relates.Values)
        {
            var relate = DataManager.Shared.RelateById(code);
            if (relates.ContainsKey(code) && relate?.skill != "")
            {
                var skill = DataManager.Shared.RelateSkill(relate, relates[code].Count);
                if (skill != null)
                    role.relateSkills.Add(skill);
            }
        }
    }

    /// <summary>
    /// Compares by reference against the friends array only. Any role not found there counts as the
    /// enemy side, which flips which array the selectors below treat as own and which as opposing.
    /// </summary>
    public bool isFriend(Role role)
    {
        foreach (Role f in friends)
        {
            if (role == f)
                return true;
        }
        return false;
    }

    //查找嘲讽技能
    public List<Role> GetJihuoEnemys(Role role)
    {
        List<Role> list = new List<Role>();
        // Taunters are live opposing roles with an active JihuoBuff, returned in slot order. The
        // selectors below let them override their normal choice.
        var roles = !isFriend(role) ? friends : enemys;
        foreach (Role enemy in roles)
        {
            if (enemy != null && enemy.Hp > 0)
            {
                if (enemy.GetActiveBuff(typeof(JihuoBuff)) != null)
                {
                    list.Add(enemy);
                }
            }
        }
        return list;
    }
    //得先找到默认目标，才知道十字上的位置
    public List<Role> GetDefaultEnemys(Role role)
    {
        List<Role> list = GetJihuoEnemys(role);
        // Only the first taunter in slot order is chosen, even when several exist.
        if (list.Count > 0)
            return new List<Role>() { list[0] };
        // A BeiCiBuff on the acting role itself switches to the slot order of GetBackEnemys.
        // Taunts were checked first, so they still win.
        if(role.GetActiveBuff(typeof(BeiCiBuff)) != null)
            return GetBackEnemys(role);
        Role[] friendList = isFriend(role) ? friends : enemys;
        Role[] enemyList = !isFriend(role) ? friends : enemys;
        // If the role is not in its own array, index stays 0 and the search runs as if from slot
        // 0.
        int index = 0;
        for (int i = 0; i < friendList.Length; i++)
        {
            if (friendList[i] == role)
            {
                index = i;
                break;
            }
        }
        // The loop visits slots in a fixed order set by index % 3: 0,1,2,3,4,5 for column 0;
        // 1,0,2,4,3,5 for column 1; and 2,1,0,5,4,3 for column 2. Tracing index 1: a dead slot 1
        // gives col 0, then col -1 wraps to 2, and the (i+1)/3*3 term moves later tries into 4, 3
        // and 5. Six failed tries leave the list empty.
        int col = index % 3;
        for (int i = 0; i < 6; i++)
        {
            if (col < enemyList.Length && enemyList[col] != null && enemyList[col].Hp > 0)
            {
                list.Add(enemyList[col]);
                break;
            }
            else
            {
                col = index % 3 == 0 ? ++col : --col;
                if (col < 0) col += 3;
                col = (i + 1) / 3 * 3 + col % 3;
            }
        }
        return list;
    }

    //后排嘲讽
    public List<Role> GetBackEnemys(Role role)
    {
        List<Role> list = new List<Role>();
        Role[] friendList = isFriend(role) ? friends : enemys;
        Role[] enemyList = !isFriend(role) ? friends : enemys;
        int index = 0;
        for (int j = 0; j < friendList.Length; j++)
        {
            if (friendList[j] == role)
            {
                index = j;
                break;
            }
        }
        // Each row lists the order to try for the role's slot: 3–5 first, starting from the same
        // column, then 0–2. The first live slot is the only result, and the role's slot must be
        // 0–5 to have a row.
        Dictionary<int, int[]> map = new Dictionary<int, int[]>();
        map.Add(0, new int[] { 3, 4, 5, 0, 1, 2 });
        map.Add(1, new int[] { 4, 3, 5, 1, 0, 2 });
        map.Add(2, new int[] { 5, 4, 3, 2, 1, 0 });
        map.Add(3, new int[] { 3, 4, 5, 0, 1, 2 });
        map.Add(4, new int[] { 4, 3, 5, 1, 0, 2 });
        map.Add(5, new int[] { 5, 4, 3, 2, 1, 0 });
        foreach (var i in map[index])
        {
            if (i < enemyList.Length && enemyList[i] != null && enemyList[i].Hp > 0)
            {
                list.Add(enemyList[i]);
                break;
            }
        }
        return list;
    }

    //十字范围攻击
    public List<Role> GetCrossEnemys(Role role)
    {
        List<Role> list = GetDefaultEnemys(role);
        // With no live enemy the list is empty and there is no list[0] to read below.
        if (list.Count == 0)
            return list;
        Role[] enemyList = !isFriend(role) ? friends : enemys;
        int index = 0;
        for (int j = 0; j < enemyList.Length; j++)
        {
            if (enemyList[j] == list[0])
            {
                index = j;
                break;
            }
        }
        // Adds the live slots next to the default target, reading the slots as 0 1 2 above 3 4 5
        // and taking horizontal and vertical neighbours. With the target at 1, the result is the
        // target followed by any live ones among 0, 2 and 4.
        Dictionary<int, int[]> map = new Dictionary<int, int[]>();
        map.Add(0, new int[] { 1, 3 });
        map.Add(1, new int[] { 0, 2, 4 });
        map.Add(2, new int[] { 1, 5 });
        map.Add(3, new int[] { 0, 4 });
        map.Add(4, new int[] { 1, 3, 5 });
        map.Add(5, new int[] { 2, 4 });
        foreach (var i in map[index])
        {
            if (i < enemyList.Length && enemyList[i] != null && enemyList[i].Hp > 0)
            {
                list.Add(enemyList[i]);
            }
        }
        return list;
    }

    //扇形范围
    public List<Role> GetConeEnemys(Role role)
    {
        List<Role> list = GetDefaultEnemys(role);
        // As in GetCrossEnemys, an empty list has no list[0] to read.
        if (list.Count == 0)
            return list;
        Role[] enemyList = !isFriend(role) ? friends : enemys;
        int index = 0;
        for (int j = 0; j < enemyList.Length; j++)
        {
            if (enemyList[j] == list[0])
            {
                index = j;
                break;
            }
        }
        // Adds live slots from the other group of three at the target's column and the columns
        // beside it. A target at 4 adds 0, 1 and 2, and a target at 0 adds 3 and 4.
        Dictionary<int, int[]> map = new Dictionary<int, int[]>();
        map.Add(0, new int[] { 3,4 });
        map.Add(1, new int[] { 3,4,5 });
        map.Add(2, new int[] { 4,5 });
        map.Add(3, new int[] { 0,1 });
        map.Add(4, new int[] { 0,1,2 });
        map.Add(5, new int[] { 1,2});
        foreach (var i in map[index])
        {
            if (i < enemyList.Length && enemyList[i] != null && enemyList[i].Hp > 0)
            {
                list.Add(enemyList[i]);
            }
        }
        return list;
    }
    //敌方单列范围
    public List<Role> GetRowEnemys(Role role)
    {
        List<Role> list = GetDefaultEnemys(role);
        // As in GetCrossEnemys, an empty list has no list[0] to read.
        if (list.Count == 0)
            return list;
        Role[] enemyList = !isFriend(role) ? friends : enemys;
        int index = 0;
        for (int j = 0; j < enemyList.Length; j++)
        {
            if (enemyList[j] == list[0])
            {
                index = j;
                break;
            }
        }
        // Adds the other two slots of the target's group of three, so a target at 4 brings in 3
        // and 5 when they are alive.
        Dictionary<int, int[]> map = new Dictionary<int, int[]>();
        map.Add(0, new int[] { 1, 2 });
        map.Add(1, new int[] { 0, 2 });
        map.Add(2, new int[] { 0, 1 });
        map.Add(3, new int[] { 4, 5 });
        map.Add(4, new int[] { 3, 5 });
        map.Add(5, new int[] { 3, 4 });
        foreach (var i in map[index])
        {
            if (i < enemyList.Length && enemyList[i] != null && enemyList[i].Hp > 0)
            {
                list.Add(enemyList[i]);
            }
        }
        return list;
    }
    public List<Role> GetColEnemys(Role role)
    {
        List<Role> list = GetDefaultEnemys(role);
        // As in GetCrossEnemys, an empty list has no list[0] to read.
        if (list.Count == 0)
            return list;
        Role[] enemyList = !isFriend(role) ? friends : enemys;
        int index = 0;
        for (int j = 0; j < enemyList.Length; j++)
        {
            if (enemyList[j] == list[0])
            {
                index = j;
                break;
            }
        }
        Dictionary<int, int[]> map = new Dictionary<int, int[]>();
        map.Add(0, new int[] { 0, 3 });
        map.Add(1, new int[] { 1, 4 });
        map.Add(2, new int[] { 2, 5 });
        map.Add(3, new int[] { 0, 3 });
        map.Add(4, new int[] { 1, 4 });
        map.Add(5, new int[] { 2, 5 });
        // The map rows include the target's own slot, so the list is cleared first to keep it from
        // appearing twice. The result comes lower slot first: a target at 4 gives slot 1 if alive,
        // then 4.
        list.Clear();
        foreach (var i in map[index])
        {
            if (i < enemyList.Length && enemyList[i] != null && enemyList[i].Hp > 0)
            {
                list.Add(enemyList[i]);
            }
        }
        return list;
    }

    public List<Role> GetRandomEnemys(Role role, int num)
    {
        List<Role> jihuoList = GetJihuoEnemys(role);
        // When the taunters alone fill the request, random ones are dropped until exactly num
        // remain, and no one else is picked.
        if(jihuoList.Count >= num)
        {
            while (jihuoList.Count > num)
            {
                int i = RandomUtil.Rand(0, jihuoList.Count);
                jihuoList.RemoveAt(i);
            }
            return jihuoList;
        }
        // Otherwise every taunter is kept and only the shortfall is drawn at random from the other
        // live enemies. With 2 taunters and num 3, the result is one random non-taunter followed
        // by both taunters.
        num -= jihuoList.Count;
        List<Role> list = new List<Role>(); 
        var roles = !isFriend(role) ? friends : enemys;
        foreach (Role r in roles)
        {
            if (r != null && r.Hp > 0 && !jihuoList.Contains(r))
            {
                list.Add(r);
            }
        }
        while (list.Count > num)
        {
            int i = RandomUtil.Rand(0, list.Count);
            list.RemoveAt(i);
        }
        list.AddRange(jihuoList);
        return list;
    }

    public List<Role> GetAllEnemys(Role role)
    {
        List<Role> list = new List<Role>();
        var roles = !isFriend(role) ? friends : enemys;
        foreach (Role r in roles)
        {
            if (r != null && r.Hp > 0)
            {
                list.Add(r);
            }
        }
        return list;
    }
    /// <summary>
    /// Ties keep the earliest slot. If no enemy is alive, the list is empty.
    /// </summary>
    public List<Role> GetMinHpEnemys(Role role)
    {
        List<Role> jihuoList = GetJihuoEnemys(role);
        // A taunter overrides lowest Hp: the first one in slot order is returned even if other
        // enemies have less Hp.
        if (jihuoList.Count > 0)
            return new List<Role>(){ jihuoList[0] };
        Role[] enemyList = !isFriend(role) ? friends : enemys;
        Role target = null;
        foreach (Role r in enemyList)
        {
            if(r != null && r.Hp > 0)
            {
                if(target == null || r.Hp < target.Hp)
                    target = r;
            }
        }
        // With no live enemy the list is empty rather than holding null.
        return target == null ? new List<Role>() : new List<Role>() { target};
    }
    public List<Role> GetMinHpFriends(Role role)
    {
        // Unlike GetRandomFriends, the acting role itself is a candidate when alive.
        Role[] friendList = isFriend(role) ? friends : enemys;
        Role target = null;
        foreach (Role r in friendList)
        {
            if (r != null && r.Hp > 0)
            {
                if (target == null || r.Hp < target.Hp)
                    target = r;
            }
        }
        return new List<Role>() { target };
    }
    //最多同时选择下num个（排序是生命值从低到高）
    public List<Role> GetMinPerHpFriends(Role role, int num)
    {
        Role[] friendList = isFriend(role) ? friends : enemys;
        //存储所有角色
        List<Role> roles = new List<Role>();
        foreach (Role r in friendList)
        {
            if (r != null && r.Hp > 0)
            {
                roles.Add(r);
            }
        }
        //角色排序，并排除非血量低的
        roles.Sort(delegate (Role role1, Role role2) {
            // Compares integer percentages: Hp 30 of 120 gives 25 and Hp 50 of 150 gives 33, so
            // the first role sorts ahead. Fractions are truncated and List.Sort is not stable, so
            // roles with equal percentages may come out in either order.
            var per1 = role1.Hp * 100 / role1.GetTotalHpMax(true);
            var per2 = role2.Hp * 100 / role2.GetTotalHpMax(true);
            return per1.CompareTo(per2);
        });

        List<Role> targetList = new List<Role>();
        // Takes the first num after sorting, or fewer when fewer roles are alive.
        for(var i = 0; i < num; i++)
        {
            if(i < roles.Count)
                targetList.Add(roles[i]);
        }
        return targetList;
    }

    //选择己方死亡的英雄
    public List<Role> GetDeadFriends(Role role, int num)
    {
        Role[] friendList = isFriend(role) ? friends : enemys;
        //存储所有角色
        List<Role> roles = new List<Role>();
        // Collects slots with Hp 0 or below in slot order, and stops as soon as num have been
        // collected.
        foreach (Role r in friendList)
        {
            if (r != null && r.Hp <= 0)
            {
                roles.Add(r);
            }
            if (roles.Count >= num)
                break;
        }
        return roles;
    }

    public List<Role> GetRandomFriends(Role role, int num)
    {
        var list = new List<Role>();
        var roles = isFriend(role) ? friends : enemys;
        foreach (Role r in roles)
        {
            // Excludes the acting role and dead roles, then drops random entries until at most num
            // remain.
            if (r != null && r != role && r.Hp > 0)
            {
                list.Add(r);
            }
        }
        while (list.Count > num)
        {
            int i = RandomUtil.Rand(0, list.Count);
            list.RemoveAt(i);
        }
        return list;
    }
    //选择友方相邻的角色
    public List<Role> GetNeighborFriends(Role role)
    {
        // The role itself is always first, whatever its Hp. If it is missing from its own array,
        // index stays 0 and slot 0's neighbours are used, following the same adjacency as
        // GetCrossEnemys.
        List<Role> list = new List<Role>() { role };
        Role[] friendList = isFriend(role) ? friends : enemys;
        int index = 0;
        for (int j = 0; j < friendList.Length; j++)
        {
            if (friendList[j] == list[0])
            {
                index = j;
                break;
            }
        }
        Dictionary<int, int[]> map = new Dictionary<int, int[]>();
        map.Add(0, new int[] { 1, 3 });
        map.Add(1, new int[] { 0, 2, 4 });
        map.Add(2, new int[] { 1, 5 });
        map.Add(3, new int[] { 0, 4 });
        map.Add(4, new int[] { 1, 3, 5 });
        map.Add(5, new int[] { 2, 4 });
        foreach (var i in map[index])
        {
            if (i < friendList.Length && friendList[i] != null && friendList[i].Hp > 0)
            {
                list.Add(friendList[i]);
            }
        }
        return list;
    }

    public List<Role> GetAllFriends(Role role)
    {
        List<Role> list = new List<Role>();
        var roles = isFriend(role) ? friends : enemys;
        foreach (Role r in roles)
        {
            // Includes the acting role itself when alive.
            if (r != null && r.Hp > 0)
            {
                list.Add(r);
            }
        }
        return list;
    }
}
