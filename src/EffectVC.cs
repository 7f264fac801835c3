/*
 * Plays one attack effect from a caster's node to its target's node. AnimInit looks up both nodes
 * through BattleVC.FindRoleNode, sets the animator speed, plays the clip named by target.effect
 * and picks a sound; for Shoot, it also aims the object at the target. Update then flies a Shoot
 * effect across and ends it, while other effects end through outside calls to AnimHit and AnimEnd.
 * AnimHit shows the damage word and handles a role at 0 HP. AnimEnd makes sure the hit happened
 * once, sets isFinish and destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EffectVC : MonoBehaviour
{
    /// <summary>
    /// Effect ids that have a sound; JingHua reuses the Heal clip, and ids not listed here play
    /// nothing.
    /// </summary>
    private Dictionary<string, string> audios = new Dictionary<string, string>() {
        { "Physical", "Physical"},
        { "Shoot", "Shoot"},
        { "Magic", "Magic"},
        { "Heal", "Heal"},
        { "JingHua", "Heal"}
    };
    public bool isFinish = false;
    bool hadHit = false;
    BattleVC battleVC;
    DamageTarget target;
    Transform casterNode, beCasterNode;
    public bool isDirect;
    float movePer;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (isDirect && !isFinish)
        {
            // At speed 2 this adds 3.6 per second, so the effect reaches the target in about 0.28
            // s; skipping uses 5, about 0.11 s. Lerp clamps a movePer above 1 to the target
            // position.
            movePer = movePer + 1.8f * ((battleVC.battle.isSkip ? 5 : GameData.Shared.hero.animSpeed)) * Time.deltaTime;
            transform.position = Vector3.Lerp(casterNode.position, beCasterNode.position, movePer);
            if (movePer >= 1)
            {
                // AnimHit sets hadHit first, so the AnimEnd call right after does not hit a second
                // time.
                AnimHit();
                AnimEnd();
            }
        }
    }

    public void SetIsDirect()
    {
        isDirect = target.effect == "Shoot";
    }

    public void AnimInit(BattleVC battleVC, DamageTarget target)
    {
        Debug.Log(String.Format("Effect {0} {1} AnimInit", target.effect, target.value));
        this.battleVC = battleVC;
        this.target = target;
        casterNode = battleVC.FindRoleNode(target.caster);
        beCasterNode = battleVC.FindRoleNode(target.beCaster);
        isFinish = false;
        hadHit = false;
        gameObject.SetActive(true);
        var anim = gameObject.GetComponent<Animator>();
        anim.speed = (battleVC.battle.isSkip ? 5 : GameData.Shared.hero.animSpeed);
        anim.Play(target.effect);
        SetIsDirect();
        if (audios.ContainsKey(target.effect))
        {
            transform.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/" + audios[target.effect]);
            if (GameData.Shared.isPlaySound)
            {
                transform.GetComponent<AudioSource>().Play();
            }
        }
        if (isDirect)
        {
            var direction = (Vector2)(beCasterNode.position - casterNode.transform.position);
            var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            transform.position = casterNode.position;
            movePer = 0;
        }
        beCasterNode.Find("Damage").GetComponent<DamageVC>().AnimInit();
    }

    public void AnimHit()
    {
        Debug.Log(String.Format("Effect {0} {1} AnimHit", target.effect, target.value));
        hadHit = true;
        Transform damage = beCasterNode.Find("Damage");
        damage.gameObject.SetActive(true);
        Animator anim = damage.GetComponent<Animator>();
        anim.speed = (battleVC.battle.isSkip ? 5 : GameData.Shared.hero.animSpeed);
        anim.Play("FightWord");
        // Update(0) applies the new state now instead of on the next animator tick.
        anim.Update(0);
        if (target.beCaster.Hp <= 0)
        {
            target.beCaster.AddBuff(new DyingBuff(target.beCaster));
            // Walks backwards so RemoveAt does not skip entries. Inactive buffs are removed; of
            // the active ones, only DyingBuff, ChaoDuBuff and passive buffs stay.
            for (var i = target.beCaster.buffs.Count - 1; i >= 0; i--)
            {
                var buff = target.beCaster.buffs[i];
                if (!buff.isActive || (!(buff is DyingBuff) && !(buff is ChaoDuBuff) && !buff.isPassiv))
                {
                    target.beCaster.buffs.RemoveAt(i);
                }
            }
            battleVC.FindRoleNode(target.beCaster).GetComponent<BattleRoleVC>().Refresh();
        }
        else
        {
            battleVC.FindRoleNode(target.beCaster).GetComponent<BattleRoleVC>().Refresh();
        }
    }

    public void AnimEnd()
    {
        Debug.Log(String.Format("Effect {0} {1} hit {2} AnimEnd", target.effect, target.value, hadHit));
        if (!hadHit)
        {
            AnimHit();
        }
        isFinish = true;
        Destroy(gameObject);
    }
}
