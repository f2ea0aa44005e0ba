/*
 * Runs the hero's two skills for the skill buttons. UseSkill(n) works only when skill n has cooled
 * down and the hero is not dead, waiting or riding the lift: it counts the use, runs the hero's
 * skill (0 dash, 1 grab) and hits every enemy within the grab's reach with the skill damage, then
 * starts that skill's cooldown. ResetSkillCool ends every cooldown at once.
 */
using UnityEngine;

public class SkillManager : MonoBehaviour
{
    public float[] CoolTime = new float[] { 10f, 15f };    //스킬 쿨타임(초)
    public float[] RemainCool = new float[2];               //남은 쿨타임

    private GameManager GM;
    private MyCharacter MC;
    private Generator GR;

    void Awake()
    {
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
        GR = FindObjectOfType<Generator>();
    }

    void Update()
    {
        for (int i = 0; i < RemainCool.Length; i++)
        {
            if (RemainCool[i] > 0)
            {
                RemainCool[i] -= Time.deltaTime;
            }
        }
    }

    public void UseSkill(int n)
    {
        if (RemainCool[n] > 0 || MC.isDead || MC.isWait || MC.isLifting)
        {
            return;
        }
        GM.SkillUseNum += 1;

        if (n == 0)
        {
            MC.Skill_Dash();
        }
        else
        {
            MC.Skill_Grap();
        }

        // Skill_Grap's reach; the list is copied because a kill removes the enemy from it.
        GameObject[] enemys = GR.Enemys.ToArray();
        for (int i = 0; i < enemys.Length; i++)
        {
            if (Vector2.Distance(MC.transform.position, enemys[i].transform.position) < 8f)
            {
                Monster mon = enemys[i].GetComponent<Monster>();
                Boss boss = enemys[i].GetComponent<Boss>();
                if (mon != null)
                {
                    mon.Hit(GM.SkillDamage, DmgType.Skill, EffectType.None, EffectType.None);
                }
                else if (boss != null)
                {
                    boss.Hit(GM.SkillDamage, DmgType.Skill, EffectType.None, EffectType.None);
                }
            }
        }

        float cool = CoolTime[n];
        if (GM.Pets[7])
        {
            cool *= 0.95f;  //쿨타임 펫 -5%
        }
        RemainCool[n] = cool;
    }

    public void ResetSkillCool()
    {
        for (int i = 0; i < RemainCool.Length; i++)
        {
            RemainCool[i] = 0;
        }
    }
}
