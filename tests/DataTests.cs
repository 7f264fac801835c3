/*
 * Checks the game data against the ids the game code and the other data tables name, using the
 * shared DataManager. Every product, role, relate and skill must resolve to the class the code
 * expects. The static dm is filled once, when the class is first used, and all facts read it
 * without changing it. AssertProduct and AssertSkill build an object from an id and fail with the
 * id in the message, so a broken row is named directly. The last fact runs a random draw on its
 * own thread to catch a loop that never ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

// The shipped game data (src/Resources/data/*.json) loads, and every id the C# code names resolves.
public class DataTests
{
    /// <summary>
    /// Static, so LoadAll runs at most once per test run no matter how many facts use dm.
    /// </summary>
    static readonly DataManager dm = Load();

    /// <summary>
    /// Another test class may already have loaded the shared singleton, so LoadAll is skipped when
    /// hadLoad is set.
    /// </summary>
    static DataManager Load() { var m = Singleton<DataManager>.Shared; if (!m.hadLoad) m.LoadAll(); return m; }

    static void AssertProduct<T>(string id) where T : Product
    {
        var p = dm.CreateProduct(id, 1, 1);
        // The null-conditional keeps an unresolved id from throwing here, so the failure reads
        // "got null" instead of a NullReferenceException.
        Assert.True(p is T, $"product {id} should be a {typeof(T).Name}, got {p?.GetType().Name ?? "null"}");
    }

    static void AssertSkill(string id, int level = 1)
    {
        var s = dm.CreateSkill(id, level);
        Assert.True(s != null, $"skill {id} missing");
        // A desc beginning with this text marks a row the data no longer has, and a null desc
        // counts as empty, so neither passes as a real skill.
        Assert.False((s.desc ?? "").StartsWith("此技能已不存在"), $"skill {id}: {s.desc}");
        // Every id must map to a subclass; falling back to the plain Skill base class counts as
        // unresolved.
        Assert.NotEqual(typeof(Skill), s.GetType());
    }

    [Fact]
    public void EveryProductIdTheCodeNamesResolvesToItsClass()
    {
        foreach (var id in new[] { "Gold", "Coin", "Exp", "Energy", "Vip", "Coin5000", "Coin10000", "Coin50000",
            "MonthCard", "ForeverCard", "Gold60", "Gold300", "Gold500", "Gold980", "Gold1680", "Gold2680", "Gold4180", "Gold6480",
            "LoginCardGift", "LoginCardGift2", "MonthCardGift", "ForeverCardGift" }) AssertProduct<Cost>(id);
        foreach (var id in new[] { "LongJing", "GuiHuaJiu", "SuNvDan", "XiuWei", "DaHuanDan", "XiSuiDan" }) AssertProduct<Food>(id);
        foreach (var id in new[] { "JingTie", "ArenaTicket", "Transfer" }) AssertProduct<Prop>(id);
        foreach (var id in new[] { "2B", "32A", "32B", "54B" }) AssertProduct<Armor>(id);
        // The ids are in a different order from the line above: 2B and 32B are weapons and 32A and
        // 54B are not, so the B suffix alone does not decide it.
        Assert.Equal(new[] { true, true, false, false }, new[] { "2B", "32B", "32A", "54B" }.Select(id => ((Armor)dm.CreateProduct(id)).isWeapon));
        // Bag.Use handles these Food attIds and Special items; each has a product.
        foreach (var att in new[] { "Energy", "Exp", "XiuWei", "Recruit", "Log", "Debug" })
            Assert.Contains(dm.productData.list, p => p.type == "Food" && p.attId == att);
        // Only the first Special row is checked, and its created product must carry a skill.
        var special = dm.productData.list.First(p => p.type == "Special");
        Assert.NotNull(((Special)dm.CreateProduct(special.id)).skill);
        // The card gifts pay out CreateProduct(attId, 1, attValue).
        foreach (var id in new[] { "LoginCardGift", "LoginCardGift2", "MonthCardGift", "ForeverCardGift" })
            Assert.NotNull(dm.CreateProduct(dm.CreateProduct(id).attId, 1, 1));
    }

    [Fact]
    public void EveryProductIdTheDataNamesResolves()
    {
        var ids = new List<string>();
        foreach (var p in dm.productData.list)
        {
            Assert.False(p.type == null || p.name == null || p.costId == null, p.id);
            Assert.True(Product.TypeNames.ContainsKey(p.type), p.id);
            ids.Add(p.costId);
            if (p.type == "Armor") Assert.NotNull(p.skills);
        }
        foreach (var c in dm.mapData.list)
        {
            var s = c.products.Split(',');
            // products alternates id and count, as in "a,1,b,2", so the even positions 0, 2, … are
            // the ids.
            for (int i = 0; i < s.Length; i += 2) ids.Add(s[i]);
            foreach (var b in c.battles) foreach (var d in b.drops) Assert.True(dm.CreateProduct(d.id) is Armor, d.id);
            // An empty armors string means none; splitting "" would give one empty id and fail.
            if (c.armors != "") foreach (var a in c.armors.Split(',')) Assert.True(dm.CreateProduct(a) is Armor, a);
        }
        // Rewards use the same id,count pairs, so only the even positions are collected.
        foreach (var r in dm.wantedData.rewards) { var s = r.Split(','); for (int i = 0; i < s.Length; i += 2) ids.Add(s[i]); }
        foreach (var r in dm.roleData.list) { if (r.weapon != null) ids.Add(r.weapon); if (r.armor != null) ids.Add(r.armor); }
        foreach (var t in dm.relateData.types) ids.Add(t.changeId);
        foreach (var id in ids) Assert.True(dm.CreateProduct(id) != null, $"product {id} missing");
    }

    [Fact]
    public void EveryRoleIdTheCodeNamesResolves()
    {
        var ids = new List<string>(DataManager.SpecialRoleIds) { "tRole", "tEnemy" };
        // Adds 41A through 41I, and the next line adds 56A through 56E.
        ids.AddRange("ABCDEFGHI".Select(c => "41" + c));
        ids.AddRange("ABCDE".Select(c => "56" + c));
        foreach (var id in ids) Assert.True(dm.CreateRole(id, "30 30 30") != null, $"role {id} missing");
        foreach (var id in DataManager.SpecialRoleIds) Assert.NotNull(dm.MakeScoreRole("420,780,780", id, "1 1 1"));
        foreach (var c in dm.mapData.list) foreach (var b in c.battles) foreach (var r in b.roles) Assert.NotNull(r.role);
    }

    [Fact]
    public void RelatesAndSkillsTheCodeNamesResolve()
    {
        Assert.Contains(dm.RelatesByType("Career", true), r => r.id == "Taoist");
        Assert.Contains(dm.RelatesByType("Race", false), r => r.id == "Cloner");
        foreach (var r in dm.relateData.list) AssertSkill(r.skill);
        Assert.IsType<RandomSkill>(dm.CreateSkill("Random", 1));
        foreach (var id in new[] { "Dasaochu", "ChenYuLuoYan", "BiYueXiuHua", "YinYangWuJi", "NiuZhuanQianKun", "JiSuTuCi" })
        {
            AssertSkill(id);
            Assert.IsType<GroupSkill>(dm.CreateSkill(id, 1));
        }
        // A role with realm 0 still gets its talent checked at level 1.
        foreach (var r in dm.roleData.list) if (r.talent != null) AssertSkill(r.talent, Math.Max(1, r.realm));
        // A product without a skills array is treated as having no skills rather than failing.
        foreach (var p in dm.productData.list) { if (p.skillId != null) AssertSkill(p.skillId); foreach (var s in p.skills ?? new ProductSkillItem[0]) AssertSkill(s.id); }
        Assert.NotEqual("", dm.GetSkillIdStr(0, true));
        Assert.NotEqual("", dm.GetSkillIdStr(1, true));
        Assert.False(dm.skillData.list.First(s => s.id == "Random").canRecast);
    }

    [Fact]
    public void EverySkillRowBuildsItsOwnClassAndFormatsItsDescAtLevels1And10()
    {
        foreach (var item in dm.skillData.list)
        {
            foreach (var level in new[] { 1, 10 })
            {
                AssertSkill(item.id, level);
                var s = dm.CreateSkill(item.id, level);
                // The class name is the id plus "Skill", so the Gangti row must build GangtiSkill.
                // Any row with a group builds GroupSkill instead.
                Assert.Equal(item.group == null ? item.id + "Skill" : nameof(GroupSkill), s.GetType().Name);
                // Record.Exception catches the throw so that the failure names the id and level
                // instead of stopping at the first bad row.
                var ex = Record.Exception(() => s.Desc());
                Assert.True(ex == null, $"{item.id}({level}).Desc(): {ex?.Message}");
            }
        }
        // Gangti takes its value off the damage.
        Assert.Equal("受到的伤害降低6%", dm.CreateSkill("Gangti", 1).Desc());
    }

    [Fact]
    public void LevelsNewsVipAndWantedMeetTheCodesConstraints()
    {
        Assert.Contains(dm.mapData.list, c => c.id == "WuDangPai" && c.babel != null);
        Assert.Single(dm.mapData.list, c => c.places.Split(',').Contains("Tower"));
        // A new hero has HpMax + 3 * Ap = 120 before its weapon; the first battle is below that, and each city is harder.
        Assert.True(dm.mapData.list[0].battles[0].power < 120);
        // The first battle's power must rise strictly from each city to the next, and an equal
        // value fails.
        for (int i = 1; i < dm.mapData.list.Count; i++)
            Assert.True(dm.mapData.list[i].battles[0].power > dm.mapData.list[i - 1].battles[0].power);
        foreach (var c in dm.mapData.list)
        {
            Assert.NotEmpty(c.battles);
            // No city may offer only a tavern.
            Assert.Contains(c.places.Split(','), p => p != "Tavern");
            // A city lists Babel among its places exactly when it has babel data.
            Assert.Equal(c.places.Split(',').Contains("Babel"), c.babel != null);
            // Only the last battle of each city needs scores on all its roles.
            foreach (var r in c.battles[c.battles.Count - 1].roles) Assert.NotNull(r.scores);
            foreach (var b in c.battles) Assert.NotEmpty(b.drops);
        }
        foreach (NewsType t in Enum.GetValues(typeof(NewsType))) Assert.Contains(dm.newsData.list, n => n.type == t);
        // VIP needs more than one level, and the first level must need no exp.
        Assert.True(dm.vipData.list.Length > 1 && dm.vipData.list[0].expMax == 0);
        foreach (var q in dm.wantedData.qualitys)
        {
            var s = q.per.Split(',');
            // Each quality's per string alternates a reward index and another value, so every even
            // position must index into rewards.
            for (int i = 0; i < s.Length; i += 2) Assert.True(int.Parse(s[i]) < dm.wantedData.rewards.Length, q.per);
        }
        Assert.NotEmpty(dm.wantedData.list);
        foreach (var w in dm.wantedData.list) foreach (var r in w.relates) Assert.NotNull(dm.RelateById(r));
    }

    // A unique draw ends once only ids of weight 0 are left.
    [Fact]
    public void UniqueDrawEndsWhenOnlyZeroWeightsRemain()
    {
        var drawn = new List<string>();
        // The draw runs on a background thread: if it never ends, Join gives up after 2 seconds
        // and the test fails instead of hanging, and the stuck thread does not keep the process
        // alive.
        var draw = new System.Threading.Thread(() => RandomUtil.RandItems("a,1,b,0", 2, 2, 1, 1, true, (id, num) => drawn.Add(id))) { IsBackground = true };
        draw.Start();
        Assert.True(draw.Join(2000));
        // Only "a" has weight, so the second unique pick must stop the draw instead of drawing b
        // or repeating a.
        Assert.Equal(new[] { "a" }, drawn);
    }
}
