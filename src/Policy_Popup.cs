/*
 * Consent popup that keeps the terms and privacy checkboxes in PlayerPrefs, 100 when checked and 0
 * when not, and closes only once both are checked. OpenUI restores the toggles from the saved
 * values and sets UIMng.dontClose. Each toggle handler saves its flag, opens its page when
 * checked, and refreshes the extra image. OnOk clears dontClose before closing.
 */
using UnityEngine;
using UnityEngine.UI;

public class Policy_Popup : UISingleBase
{

    Toggle button_Terms;
    Toggle button_Privacy;
    Button button_Ok;
    Image button_Add;

    private int terms;
    private int privacy;

    //Terms of Service
    string URL_PolicyTerms_QA = "https://qa-cs.publisher.example/policy/terms?companyCd=PUBLISHER&gameCd=STARFALL";
    string URL_PolicyTerms_Real = "https://cs.publisher.example/policy/terms?companyCd=PUBLISHER&gameCd=STARFALL";
    //Privacy Statement
    string URL_PolicyPrivacy_QA = "https://qa-cs.publisher.example/policy/privacy?companyCd=PUBLISHER&langCd=ko&gameCd=STARFALL";
    string URL_PolicyPrivacy_Real = "https://cs.publisher.example/policy/privacy?companyCd=PUBLISHER&langCd=ko&gameCd=STARFALL";
    
    string TERMS = "terms";
    string PRIVACY = "privacy";

    protected override void Awake()
    {
        base.Awake();

        MatchingUIComponent<Toggle>("button_Terms");
        MatchingUIComponent<Toggle>("button_Privacy");
        MatchingUIComponent<Button>("button_Ok");
        MatchingUIComponent<Image>("button_Add");

        terms = PlayerPrefs.GetInt(TERMS,0);
        privacy = PlayerPrefs.GetInt(PRIVACY,0);
    }

    public override void OpenUI()
    {
        base.OpenUI();

        Singleton<UIMng>.Instance.dontClose = true;

        terms = PlayerPrefs.GetInt(TERMS,0);
        privacy = PlayerPrefs.GetInt(PRIVACY,0);
        // Any nonzero saved value counts as checked.
        button_Terms.isOn = !(terms == 0);
        button_Privacy.isOn = !(privacy == 0);
        
        CheckPolicy();
    }

    public void OnTerms()
    {
        // Checking saves 100 and opens the page every time; unchecking saves 0 and opens nothing.
        if (button_Terms.isOn == true)
        {
            PlayerPrefs.SetInt(TERMS, 100);
			Application.OpenURL (URL_PolicyTerms_Real);
        }
        else
        {
           PlayerPrefs.SetInt(TERMS,0);
        }

        CheckPolicy();
    }

    public void OnPrivacy()
    {
        if (button_Privacy.isOn == true)
        {
            PlayerPrefs.SetInt(PRIVACY, 100);
			Application.OpenURL (URL_PolicyPrivacy_Real);
        }
        else
        {
            PlayerPrefs.SetInt(PRIVACY,0);
        }

        CheckPolicy();
    }

    void CheckPolicy()
    {
        // button_Add is shown only while both toggles are on, the same condition OnOk requires.
        if (button_Terms.isOn == true && button_Privacy.isOn == true )
        {
            button_Add.gameObject.SetActive(true);
        }
        else
        {
            button_Add.gameObject.SetActive(false);
        }
    }

    public void OnOk()
    {
        // Does nothing until both are checked, and dontClose is cleared before CloseUI runs.
        if (button_Terms.isOn == false || button_Privacy.isOn == false)
            return;

        Singleton<UIMng>.Instance.dontClose = false;
        this.CloseUI();
    }
}
