/*
 * Behavior-tree conditional that ends the battle when one side is wiped out. It returns Success
 * while both sides still have a live role, and Failure once a result is decided, after setting
 * isWin and playing the result.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine.UI;
using Newtonsoft.Json;

class BattleResult : Conditional
{
    public BattleModel battle;
    public BattleVC vc;

    public override void OnStart()
    {

    }

    public override TaskStatus OnUpdate()
    {
        vc = gameObject.GetComponent<BattleVC>();
        battle = vc.battle;
        bool hasFriend = false;
        // Giving up skips the scan and leaves hasFriend false, so a surrender is scored as a loss.
        if (!battle.isGiveUp)
        {
            foreach (Role role in battle.friends)
            {
                if (role != null && role.Hp > 0)
                {
                    hasFriend = true;
                    break;
                }
            }
        }
        if (!hasFriend)
        {
            battle.isWin = false;
            ShowResult();
            return TaskStatus.Failure;
        }
        else
        {
            bool hasEnemy = false;
            foreach (Role role in battle.enemys)
            {
                if (role != null && role.Hp > 0)
                {
                    hasEnemy = true;
                    break;
                }
            }
            if (!hasEnemy)
            {
                battle.isWin = true;
                ShowResult();
                return TaskStatus.Failure;
            }
        }
        return TaskStatus.Success;
    }
    void ShowResult()
    {
        var audio = transform.GetComponent<AudioSource>();
        audio.Stop();
        // Loads Audio/Win or Audio/Fail from Resources and plays it once, only when music is
        // enabled. The battleDelegate callback runs either way.
        audio.clip = Resources.Load<AudioClip>("Audio/" + (battle.isWin ? "Win" : "Fail"));
        audio.loop = false;
        if(GameData.Shared.isPlayMusic)
            audio.Play();

        if (vc.battleDelegate != null)
            vc.battleDelegate(vc);
    }
}
