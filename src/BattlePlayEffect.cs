/*
 * Behavior-tree action that plays back the current action's results. OnStart walks each
 * DamageModel in battle.damages once, refreshing the caster's view, playing animations and writing
 * tips and coloured numbers onto each target's node. OnUpdate then keeps the task Running until
 * the damage text of every target with an effect has finished. Skipping or giving up ends the wait
 * at once.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine.UI;

public class BattlePlayEffect : Action
{
    private BattleVC vc;

    //行动前的表现
    public override void OnStart()
    {
        vc = gameObject.GetComponent<BattleVC>();
        BattleModel battle = vc.battle;
        if (battle.needRefreshAllRole)
        {
            // The flag is cleared as the refresh runs, so one request triggers exactly one full
            // rebuild.
            battle.needRefreshAllRole = false;
            vc.RefreshRolesView();
        }
        foreach (var damage in battle.damages.Values)
        {
            var node = vc.FindRoleNode(damage.caster);
            node.GetComponent<BattleRoleVC>().RefreshBuff();
            node.GetComponent<BattleRoleVC>().RefreshMp();
            //执行攻击
            var anim = node.Find("Role").GetComponent<Animator>();
            // Skipping speeds the caster's animations to 5; otherwise the hero's animation speed
            // applies.
            anim.speed = vc.battle.isSkip ? 5 : GameData.Shared.hero.animSpeed;
            // Each entry writes onto the target's node, while any action it names plays on the
            // caster's animator fetched above.
            foreach (var target in damage.targets)
            {
                //触发buff及技能技能
                var beNode = vc.FindRoleNode(target.beCaster);
                var text = beNode.Find("Tip").GetComponent<Text>();
                // Tips from several entries on the same target pile up, separated by a space, and
                // the tip label shows only when the combined text is non-empty.
                text.text +=  (text.text != "" ? " " : "") + target.tip;
                if(text.text != "")
                {
                    text.gameObject.SetActive(true);
                    text.GetComponent<Animator>().Play("FightTip");
                }
                //执行动作
                if (target.action != "")
                    anim.Play(target.action);
                //执行特效
                if (target.effect != "")
                {
                    // Only entries with a non-empty effect spawn an effect node and damage text.
                    // AddTipTarget leaves effect empty by default, so those entries show only
                    // their tip.
                    beNode.Find("Effects").GetComponent<AutoListVC>().BuildNode().GetComponent<EffectVC>().AnimInit(vc, target);
                    Text damageText = beNode.Find("Damage").GetComponent<Text>();
                    //执行伤害
                    if (damageText.text != "")
                        damageText.text += " ";
                    // Values are wrapped in rich-text colour tags: green for heals, red for
                    // Physic, white for Truth, magenta for Magic and orange for DOT. Each gets a
                    // (desc) prefix when desc is set and 暴 when critical, and a positive
                    // hudunValue is appended in brackets. Tip and other types add nothing here.
                    switch (target.type)
                    {
                        case DamageTarget.Type.Heal:
                            damageText.text += string.Format("<color=#00ff00ff>{0}{1}{2}</color>", target.desc != "" ? "(" + target.desc + ")" : "", target.isCrit ? "暴" : "", target.value);
                            break;
                        case DamageTarget.Type.Physic:
                        case DamageTarget.Type.Magic:
                        case DamageTarget.Type.Truth:
                        case DamageTarget.Type.DOT:
                            string color = "red";
                            if (target.type == DamageTarget.Type.Truth)
                                color = "white";
                            else if (target.type == DamageTarget.Type.Magic)
                                color = "#ff00ffff";
                            else if (target.type == DamageTarget.Type.DOT)
                                color = "#FFA500FF";
                            damageText.text += string.Format("<color={0}>{1}{2}{3}{4}</color>", color, target.desc != "" ? "(" + target.desc + ")" : "", target.isCrit ? "暴" : "", target.value, target.hudunValue > 0 ? "(" + target.hudunValue + ")" : "");
                            break;
                        case DamageTarget.Type.Desc:
                            damageText.text += target.desc;
                            break;
                        case DamageTarget.Type.Hudun:
                            damageText.text += string.Format("<color=#ffffffff>(护盾){0}</color>", target.value);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }

    public override TaskStatus OnUpdate()
    {
        if (vc.battle.isGiveUp || vc.battle.isSkip) return TaskStatus.Success;
        foreach (var damage in vc.battle.damages.Values)
        {
            foreach (var target in damage.targets)
            {
                if (target.effect != "")
                {
                    var beNode = vc.FindRoleNode(target.beCaster);
                    // Only targets with an effect are waited on, matching the ones that got damage
                    // text in OnStart, and a hidden target node no longer blocks.
                    if (beNode.gameObject.activeSelf && !beNode.Find("Damage").GetComponent<DamageVC>().isFinish)
                    {
                        return TaskStatus.Running;
                    }
                }
            }
        }
        return TaskStatus.Success;
    }
}
