/*
 * Thin UISingleBase panel whose opening and close button defer wholly to the base class.
 */
using UnityEngine;

public class MainMenu_Staff : UISingleBase {

    private void Awake()
    {
        base.Awake();
    }

    public override void OpenUI()
    {
        base.OpenUI();   
    }

    public void ButtonCloseUI()
    {
        CloseUI();
    }
}
