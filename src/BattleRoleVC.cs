/*
 * Binds one battle slot's view to a Role. Init decides whether the node is hidden, rebuilt for a
 * new role or just refreshed. Refresh, RefreshMp and RefreshBuff then redraw the Hp, the Mp bar
 * and the buff icons from the role's current state.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleRoleVC : MonoBehaviour
{

    private Role role;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(Role role)
    {
        // A null role hides the slot and forgets the bound role, so the next live role is treated
        // as new.
        if (role == null)
        {
            gameObject.SetActive(false);
            this.role = role;
            return;
        }
        // A role with Hp 0 or below changes nothing and leaves the node as it was.
        if (role.Hp > 0)
        {
            // Switching roles turns the node off and then on, so it goes through a fresh enable
            // even if it was already active.
            if (role != this.role)
            {
                this.gameObject.SetActive(false);
            }
            if (!this.gameObject.activeSelf)
            {
                this.gameObject.SetActive(true);
            }
            if (role != this.role)
            {
                transform.Find("Name").GetComponent<Text>().text = role.name;
                transform.Find("Name").GetComponent<Text>().color = GameData.QualityColors[role.quality];
                var roleNode = transform.Find("Role");
                TransformUtil.ImageCenterCrop(roleNode, "Role/" + role.image);
                // Old listeners are removed first so that a click never also opens info for a
                // previously bound role.
                roleNode.GetComponent<Button>().onClick.RemoveAllListeners();
                roleNode.GetComponent<Button>().onClick.AddListener(() => { RoleInfoVC.Create(this.transform.parent, role, false, true); });
                
                InitDamageView();
            }
            this.role = role;
            Refresh();
        }
    }
    public void Refresh()
    {
        var hpNode = transform.Find("Hp");
        // Float division keeps the slider fraction: 45 of 120 gives 0.375.
        hpNode.GetComponent<Slider>().value = (float)role.Hp / (float)role.GetTotalHpMax(true);
        hpNode.Find("Text").GetComponent<Text>().text = role.Hp + "/" + role.GetTotalHpMax(true);

        RefreshMp();
        RefreshBuff();
    }

    public void RefreshMp()
    {
        // The Mp bar is shown only for a NuJiSkill talent with a positive requestMp; nothing here
        // hides it otherwise.
        if (role.talentSkill != null && role.talentSkill is NuJiSkill)
        {
            var skill = (NuJiSkill)role.talentSkill;
            if(skill.requestMp > 0)
            {
                transform.Find("Mp").GetComponent<ExpVC>().Refresh("", role.Mp, skill.requestMp);
                transform.Find("Mp").gameObject.SetActive(true);
            }
        }
    }
    void InitDamageView()
    {
        var node = transform.Find("Damage");
        node.gameObject.SetActive(false);
        node.GetComponent<Text>().text = "";
        var tipNode = transform.Find("Tip");
        tipNode.gameObject.SetActive(false);
        tipNode.GetComponent<Text>().text = "";
    }

    public void RefreshBuff()
    {
        var buffList = transform.Find("Buffs").GetComponent<AutoListVC>();
        buffList.Clear();
        // Shield values of all active HudunBuffs are summed into one number, and the Hudun node
        // shows only when that sum is positive.
        var hudun = 0;
        foreach (var buff in role.buffs)
        {
            if (buff.isActive)
            {
                if(buff is HudunBuff)
                {
                    var b = (HudunBuff)buff;
                    hudun += b.value;
                }
                //玩家的效果 比如增加物攻、防御力，持续N回合等
                if (buff.GetEffectId() != "")
                {
                    var item = buffList.BuildNode().GetComponent<Animator>();
                    item.speed = GameData.Shared.hero.animSpeed;
                    item.Play(buff.GetEffectId());
                }
            }
        }
        var hudunNode = transform.Find("Hudun");
        hudunNode.gameObject.SetActive(hudun > 0);
        hudunNode.Find("Text").GetComponent<Text>().text = hudun.ToString();
    }
}
