/*
 * Plays this camera's cut-in animations: enemy intros, active-skill cutscenes and win/lose outros.
 * Each clip is loaded from Resources the first time it is needed and stored in the attached
 * Animation under a derived name. GetAniName turns the enemy enum value into a clip prefix, and
 * each Show method then picks a folder (monster, fiwi or per-character) and plays the clip. When a
 * skill clip stops (polled in Update) or loading throws, CameraActionFinish hides this object,
 * re-enables the main GCamera and hands control back to the parent MAActiveStoneSkill. OnEnable
 * and OnDisable tie the Camera component to the object's active state.
 */
using UnityEngine;
using System;

public class ActionCamera : MonoBehaviour
{
    /// <summary>
    /// Side passed back to MAActiveStoneSkill.ShowSkill when the cutscene ends; ShowSkillAction
    /// sets it.
    /// </summary>
    bool ally;

    public Animation animation;

    /// <summary>
    /// ShowResultWinAction stores this so ResultActionFinish, which takes no arguments, can forward
    /// it to ShowResultScenario.
    /// </summary>
    bool isWin;

    string skillClip;       // 재생 중인 스킬 컷신 클립

    void Start()
    {}

    // 스킬 컷신 클립이 끝나면 컷신을 마친다 (클립 끝의 애니메이션 이벤트)
    void Update()
    {
        // Clearing skillClip before finishing means CameraActionFinish runs once per cutscene,
        // even though Update keeps polling.
        if (skillClip != null && !animation.IsPlaying(skillClip))
        {
            skillClip = null;
            CameraActionFinish();
        }
    }


    /// <summary>
    /// The steps run in this order: hide this cutscene camera, turn the main camera back on, then
    /// let the parent skill component show the skill for the stored side.
    /// </summary>
    public void CameraActionFinish()
    {
        gameObject.SetActive(false);

        GCamera.main.gameObject.SetActive(true);

        GetComponentInParent<MAActiveStoneSkill>().ShowSkill(true, ally);
    }

    public void ResultActionFinish()
    {
        // The coroutine is started on the GameFrame singleton, so it keeps running after this
        // object is deactivated.
        GameFrame.Instance.StartCoroutine("ShowResultScenario",isWin);
    }

    /// <summary>
    /// A name containing one of the four listed substrings collapses to that base name; note that
    /// "zantino" comes out lowercase. Otherwise a name containing "_AI" loses its last three
    /// characters, so "X_AI" becomes "X". Any other name is returned unchanged.
    /// </summary>
    string GetAniName(GameFrame.EnamyCharacter name)
    {
        string characterName = name.ToString();

        if (characterName.Contains("Drachrome"))
        {
            characterName = "Drachrome";
        }
        else if (characterName.Contains("Zantino"))
        {
            characterName = "zantino";
        }
        else if (characterName.Contains("Questian"))
        {
            characterName = "Questian";
        }
        else if (characterName.Contains("Igrh"))
        {
            characterName = "Igrh";
        }
        else if (characterName.Contains("_AI"))
        {
            characterName = characterName.Substring(0, characterName.Length - 3);
        }

        return characterName;
    }
    public void ShowResultWinAction(GameFrame.EnamyCharacter name, bool isWin)
    {
        this.isWin = isWin;


        string characterName = GetAniName(name);

        // The clip is stored in the Animation under the bare character name, so later calls skip
        // the Resources load.
        if (animation.GetClip(characterName) == null)
        {
            try
            {
                // Names with Giant or Dog load from Player/monster. Enum values from
                // Festival_Wiseman through New_Festival_Wizard load from Player/fiwi, which
                // depends on the enum's declaration order. Everything else loads from
                // Player/<name>/.
                if (characterName.Contains("Giant") || characterName.Contains("Dog"))
                {
                    animation.AddClip(Resources.Load("Player/monster/" + characterName + "_win_outro") as AnimationClip, characterName);
                }
                else if (name >= GameFrame.EnamyCharacter.Festival_Wiseman && name <= GameFrame.EnamyCharacter.New_Festival_Wizard)
                {
                    animation.AddClip(Resources.Load("Player/fiwi/" + characterName + "_win_outro") as AnimationClip, characterName);
                }
                else
                {
                    animation.AddClip(Resources.Load("Player/" + characterName + "/" + characterName + "_win_outro") as AnimationClip, characterName);
                }
            }
            catch
            {
                // If adding the clip throws, the outro is skipped: the result scenario starts at
                // once and the main camera is restored.
                GameFrame.Instance.StartCoroutine("ShowResultScenario", isWin);
                gameObject.SetActive(false);

                GCamera.main.gameObject.SetActive(true);

                return;
            }
        }

        animation.Play(characterName);

        
    }

    /// <summary>
    /// The int is cast to MASkillBase.ActiveSkill and the clip suffix is chosen by skill group. A
    /// value outside the listed cases leaves skillName as the bare character prefix.
    /// </summary>
    public void ShowSkillAction(int skill, bool ally, GameFrame.EnamyCharacter name)
    {
        this.ally = ally;
        
        string characterName = GetAniName(name);

        string skillName = GetAniName(name);
        switch ((MASkillBase.ActiveSkill)skill)
        {
            case MASkillBase.ActiveSkill.ComboHit:
                skillName += "_Skill_Combo";
                break;

            case MASkillBase.ActiveSkill.GuardFail:
            case MASkillBase.ActiveSkill.DamageRecorvery:
            case MASkillBase.ActiveSkill.PosionDamage:
            case MASkillBase.ActiveSkill.StaminaRecorvery:
            case MASkillBase.ActiveSkill.PowerAttack:
                skillName += "_Skill_Attack";
                break;

            case MASkillBase.ActiveSkill.DefenceRecovery:
            case MASkillBase.ActiveSkill.DamageReflect:
            case MASkillBase.ActiveSkill.PowerReflect:
                skillName += "_Skill_Defence";
                break;
        }

        try
        {
            if (animation.GetClip(skillName) == null)
            {
                if (characterName.Contains("Giant") || characterName.Contains("Dog"))
                {
                    animation.AddClip(Resources.Load("Player/monster/" + skillName) as AnimationClip, skillName);
                }
                else
                {
                    animation.AddClip(Resources.Load("Player/" + characterName + "/" + skillName) as AnimationClip, skillName);
                }
            }
            // skillClip is set only after Play returns, so Update starts watching for the end only
            // when playback actually began.
            animation.Play(skillName);
            skillClip = skillName;
        }
        catch (Exception)
        {
            // If anything throws, the cutscene ends at once so the skill still gets shown.
            CameraActionFinish();
        }
        
    }
    public void ShowIntro(GameFrame.EnamyCharacter name, bool ally)
    {
        string characterName = GetAniName(name);

        string introName = characterName + "_Intro";

        try
        {
            if (animation.GetClip(introName) == null)
            {
                if (characterName.Contains("Giant") || characterName.Contains("Dog"))
                {
                    animation.AddClip(Resources.Load("Player/monster/" + introName) as AnimationClip, introName);
                }
                else if(name >= GameFrame.EnamyCharacter.Festival_Wiseman && name <= GameFrame.EnamyCharacter.New_Festival_Wizard)
                {
                    animation.AddClip(Resources.Load("Player/fiwi/" + introName) as AnimationClip, introName);
                }
                else
                {
                    animation.AddClip(Resources.Load("Player/" + characterName + "/" + introName) as AnimationClip, introName);
                }
            }

            // If the character-specific intro still isn't present, the generic monster_Intro from
            // Player/monster is used instead.
            if (animation.GetClip(introName) == null)
            {
                introName = "monster_Intro";

                animation.AddClip(Resources.Load("Player/monster/" + introName) as AnimationClip, introName);
            }
            animation.Play(introName);
        }
        catch (Exception)
        {
            // If even the fallback throws, the game moves straight on to GameFrame.ShowEnemyIntro.
            print("Load Animation error : " + introName + " not found");

            // 예외처리 : 튜토리얼 용 몬스터
            GameFrame.Instance.ShowEnemyIntro();
        }
    }

    /// <summary>
    /// Hides this camera before asking GameFrame to continue with the enemy intro.
    /// </summary>
    public void ShowNextIntro()
    {
        gameObject.SetActive(false);
        GameFrame.Instance.ShowEnemyIntro();
    }
    /// <summary>
    /// Activating or deactivating the object is enough to switch rendering through this camera on
    /// or off.
    /// </summary>
    void OnEnable()
    {
        GetComponent<Camera>().enabled = true;
    }

    void OnDisable()
    {
        GetComponent<Camera>().enabled = false;

    }
}
