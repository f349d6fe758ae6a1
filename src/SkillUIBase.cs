/*
 * Base for skill screens, holding the MASkillBase they show.
 */
using UnityEngine;

public class SkillUIBase : UISingleBase
{
    public MASkillBase currentSkill { get; set; }
}
