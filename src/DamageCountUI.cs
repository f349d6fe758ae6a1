/*
 * Floats a number over a world object as a screen-space label. OpenUI records the object's
 * position, colour and flags and sets a half-second lifetime. Update re-projects that position
 * each frame, adds a sine-shaped vertical bob and fades the label over its last 0.2 s. The label
 * destroys itself when its time runs out or the battle reaches a win or lose result.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageCountUI : UIMultiBase
{
    public enum CountColor
    {
        None,
        Skill,
        Posion,
        Blood,
        Recorvery,
        Gold,
    }

    Text textLabel;

    float lifeDelta;
    Vector3 parentPos;

	Text timingLabel;

    bool posion;
    bool recorvery;
    bool IgrhPassive;
    bool gold;

    protected override void Awake()
    {
        base.Awake();

        MatchingUIComponent<Text>("textLabel");
		MatchingUIComponent<Text>("timingLabel");
    }
    
    protected override void Update()
    {
        if (GameFrame.Instance.battleState == GameFrame.BattleState.LoseResult || GameFrame.Instance.battleState == GameFrame.BattleState.WinResult)
        {
            SundriesFunc.DestroyImmediate(gameObject);
            return;
        }
        if (null == GCamera.main || false == GCamera.main.IsActive()) 
            return;

        lifeDelta -= Time.deltaTime;

        // The anchor sits 1.8 units above the object when the poison flag is set, otherwise 1.5.
        Vector3 pos = Camera.main.WorldToScreenPoint(parentPos + Vector3.up * (posion ? 1.8f : 1.5f));
        pos.z = 1;

        // Recovery and gold labels without the passive flag have their screen position halved,
        // matching the placement in OpenUI.
        if (recorvery || gold)
            if (!IgrhPassive) pos *= 0.5f;

        float alpha = 1f;

        // As lifeDelta falls from 0.5 to 0, count runs from 0.15 to 0.65. On a 1000-pixel-tall
        // screen the offset therefore goes from about -7 up to +80 near count 0.39 and back to
        // about -17 pixels.
        float count = (0.65f) - lifeDelta;
        pos.y +=    (Mathf.Sin(count * 4f) * (Screen.height * 0.2f) - 
                    (Screen.height * 0.12f));

        if (lifeDelta < 0.2f)
        {
            // lifeDelta * 5 maps the last 0.2 s to alpha 1 down to 0.
            alpha = lifeDelta * 5;
        }

        Color color = textLabel.color;
        color.a = alpha;
        textLabel.color = color;

        transform.position = pos;

        if (lifeDelta <= 0)
        {
            recorvery = false;
            IgrhPassive = false;
            gold = false;
            SundriesFunc.DestroyImmediate(gameObject);
        }
    }

    public void OpenUI(GameObject parentObj, int damage, string timing = null, bool pos = false, CountColor color = CountColor.None, bool Igrh = false)
    {
        // With no active camera the label is neither opened nor positioned.
        if (null == GCamera.main || false == GCamera.main.IsActive())
            return;

        base.OpenUI();
        posion = pos;

        // These flags are set only when the matching colour is passed, and they are cleared in
        // Update when the label expires.
        if (color == CountColor.Recorvery)
            recorvery = true;

        if (color == CountColor.Gold)
            gold = true;

        IgrhPassive = Igrh;

        lifeDelta = 0.5f;

        textLabel.text = damage.ToString();

		if( !string.IsNullOrEmpty(timing) ) {
			timingLabel.text = timing;
		}
		else {
			timingLabel.text = string.Empty;
		}

        parentPos = parentObj.transform.position;

        Vector3 screenPos = Camera.main.WorldToScreenPoint(parentPos + Vector3.up * (posion ? 1.8f : 1.5f));

        transform.position = ((!recorvery && !gold) || Igrh) ? screenPos : screenPos * 0.5f;

        textLabel.color = GetColor(color);
    }

    /// <summary>
    /// Any value not listed falls back to white.
    /// </summary>
    Color GetColor(CountColor c)
    {
        switch (c)
        {
            case CountColor.None     : return new Color(1, 1, 1);
            case CountColor.Skill    : return new Color(0.10f, 0.85f, 1);
            case CountColor.Blood    : return new Color(1,    0.15f, 0.15f);
            case CountColor.Posion   : return new Color(1,    0.20f, 0.95f);
            case CountColor.Recorvery: return new Color(0.15f, 1, 0.25f);
            case CountColor.Gold	 : return new Color(0.99f, 0.65f, 0);
        }
        return new Color(1, 1, 1);
    }
}
