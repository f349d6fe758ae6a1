/*
 * Fades a text label. In the default mode alpha falls from 1 to 0 over about a second, and the
 * object then disables itself; after SetDuration it pulses between about 0.5 and 1 indefinitely.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoneEffect : UIMultiBase
{
    public Text textLabel;

    float lifeDelta = 0;
    public bool duration = false;
    bool changeAlpha;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Update()
    {
        Color tColor = textLabel.color;

        // Pulse mode: fall until alpha reaches 0.5, then rise until 1, then fall again.
        if (duration)
        {
            if (!changeAlpha)
            {
                lifeDelta -= Time.deltaTime;
                if (lifeDelta <= 0.5f)
                {
                    changeAlpha = !changeAlpha;
                }
            }
            else
            {
                lifeDelta += Time.deltaTime;
                if (lifeDelta >= 1f)
                {
                    changeAlpha = !changeAlpha;
                }
            }
            tColor.a = lifeDelta;
            textLabel.color = tColor;
        }
        else
        {
            lifeDelta -= Time.deltaTime;
            tColor.a = lifeDelta;
            textLabel.color = tColor;
            if (lifeDelta <= 0)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void SetDuration()
    {
        duration = true;
        changeAlpha = false;
    }

    void OnEnable()
    {
        // Pulse-mode text is cleared on enable and disable, and every enable restarts alpha at 1.
        if (duration)
            textLabel.text = string.Empty;
        lifeDelta = 1f;
    }

    void OnDisable()
    {
        if (duration)
            textLabel.text = string.Empty;
    }
}
