/*
 * Keeps a child label's colour in step with its button: each frame it compares the button's
 * interactable flag with the last seen value and, on a change, cross-fades the text to the
 * button's normal or disabled colour.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Button))]
public class ButtonInteractableText : MonoBehaviourEx
{
    public Text childText;

    bool prevButtonInteractable;
    Button button;

    protected override void Awake()
    {
        base.Awake();

        button = SundriesFunc.GetComponent<Button>(gameObject);
        if (null == button)
            return;

        // A label assigned in the inspector takes precedence; otherwise the first Text found among
        // the children is used.
        if (null == childText)
        {
            childText = SundriesFunc.GetComponentInChildren<Text>(gameObject);
        }
    }

    protected override void Start()
    {
        base.Start();
        // Seeding from the current state means no fade runs on the first frame; only later changes
        // start one.
        prevButtonInteractable = button.interactable;
    }

    protected override void Update ()
    {
        base.Update();

        if (prevButtonInteractable != button.interactable)
        {
            prevButtonInteractable = button.interactable;
            Color color = button.interactable ? button.colors.normalColor : button.colors.disabledColor;
            childText.CrossFadeColor(color, button.colors.fadeDuration, true, false);
        }
    }
}
