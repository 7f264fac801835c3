using UnityEngine;

/// <summary>
/// Running per-role totals for one battle.
/// </summary>
public class DpsModel
{
    public int damage;//伤害
    public int heal;//治疗
    public int suffer;//承受
}
