/*
 * Composite skill built from a comma-separated list of ids. Each id is created through DataManager
 * at the same level, and Init, SetLevel, Desc and Action are forwarded to every child in list
 * order. Its score grows with the number of children.
 */
using System;
using System.Collections.Generic;

public class GroupSkill : Skill
{
    /// <summary>
    /// Kept out of JSON output; the constructor rebuilds the children from the id string.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public List<Skill> skills = new List<Skill>();

    public GroupSkill(string group, int level) : base(level)
    {
        var ids = group.Split(',');
        foreach (string id in ids)
        {
            // Skips empty ids, such as those produced by ",," or a trailing comma.
            if (id.Length == 0) continue;
            Skill skill = DataManager.Shared.CreateSkill(id, level);
            skills.Add(skill);
        }
    }

    public override void Init()
    {
        foreach (var skill in skills)
        {
            skill.Init();
        }
    }

    public override void SetLevel(int level)
    {
        base.SetLevel(level);
        foreach (var skill in skills)
        {
            skill.SetLevel(level);
        }
    }

    public override int ScorePerLevel()
    {
        // 30 per child per level. Example: three children at level 2 give a Score of 2 * 90 = 180.
        return 30 * skills.Count;
    }

    public override int Score()
    {
        return level * ScorePerLevel();
    }

    public override string Desc()
    {
        string text = "";
        foreach (var skill in skills)
        {
            // Every child's text is followed by a full-width semicolon, including the last one.
            text += skill.Desc() + "；";
        }
        return text;
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        foreach (var skill in skills)
        {
            // Every child gets the same event and target in order, so changes an earlier child
            // makes to the target are visible to later children.
            skill.Action(actionTime, owner, battle, target);
        }
    }
}
