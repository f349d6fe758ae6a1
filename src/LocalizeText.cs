/*
 * Localizes a Text label at Awake by looking up id in StringMng and keeping the result as a format
 * template, so Format can fill in arguments later without losing the placeholders.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[ExecuteInEditMode]
public class LocalizeText : MonoBehaviourEx 
{
    [HideInInspector]
    public int id;

    [HideInInspector]
    public Text label;
    [HideInInspector]
    public string origString;
    [HideInInspector]
    public string text
    {
        get
        {
            return label.text;
        }

        set
        {
            label.text = value;
        }
    }

    protected override void Awake()
    {
        base.Awake ();
        label = SundriesFunc.GetComponent<Text>(gameObject);
        origString = Singleton<StringMng>.Instance.GetString(id);
        label.text = origString;
    }

    protected override void Start()
    {
        base.Start();          
    }

    public void Format(params object[] args)
    {
        label.text = string.Format(origString, args);
    }
}
