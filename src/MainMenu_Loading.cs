/*
 * Loading screen that shows a random background from backImg on each open and reports progress
 * through the fill amount of the value image.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MainMenu_Loading : UISingleBase
{
    public List<Sprite> backImg;

    Image background;
    Image value;

    protected override void Awake()
    {
        base.Awake();

        MatchingUIComponent<Image>("background");
        MatchingUIComponent<Image>("value");
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    public override void OpenUI()
    {
        // The integer Random.Range excludes its upper bound, so the index runs 0 to Count-1; an
        // empty list makes this indexing throw.
        background.sprite = backImg[Random.Range(0, backImg.Count)];

        base.OpenUI();
    }

    public void SetValue(float value)
    {
        // Unity clamps fillAmount to 0..1, e.g. 0.5 fills half the bar.
        this.value.fillAmount = value;
    }
}
