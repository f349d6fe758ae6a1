/*
 * Shows paged clause text in a popup: Start opens page 1, and the prev/next handlers move the page
 * within 1 to 3. Each move loads that page's text from the table, updates the page label and
 * resizes the text so the scroll view fits it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Clause_PopupUI : UISingleBase 
{
	private Button		button_Clause;
	private Text		text_Clause;
	private Button		button_prev;
	private Button		button_next;
	private Text		text_Page;
	private ScrollRect 	ScrollView;   
	
	int pageNum;
  

	protected override void Awake()
	{
		base.Awake();
		MatchingUIComponent<Button>("button_Clause");
		MatchingUIComponent<Text>("text_Clause");
		MatchingUIComponent<Button>("button_prev");
		MatchingUIComponent<Button>("button_next");
		MatchingUIComponent<Text> ("text_Page");
		MatchingUIComponent<ScrollRect> ("ScrollView");
	}
	
	protected override void Start()
	{
		base.Start();      
		pageNum = 1;
		SetClauseText ();
	}
	
	void  SetClauseText () 
    {
		// The page number is used directly as the table key, so pages 1, 2 and 3 read keys 1, 2
		// and 3.
		THClauseTable clause = Singleton<GTableMng>.Instance.Key2Item<int,THClauseTable>(pageNum);
		text_Clause.text = clause.ClauseText;
		text_Page.text = GetPageText (pageNum);
		SetClauseRectSize ();
	}
	
	public void EnterPrev()
	{
        if (pageNum <= 1) 
            return;
        pageNum--;
		SetClauseText ();
	}
	
	public void EnterNext ()
	{
		if (pageNum >= 3) 
            return;
		pageNum ++;
		SetClauseText ();
	}
	
    private string GetPageText (int page)
    {
		return string.Format ("{0}/3",page);
	}
      
    public void EnterClause()
    {
		CloseUI ();
	}
	
	void SetClauseRectSize ()
	{
		// The text rect takes its preferred height and is shifted down by half of it, e.g. 400
		// units tall gives an anchored y of -200; the scroll then returns to the top, where the
		// normalized position is 1.
		var rh = LayoutUtility.GetPreferredHeight( text_Clause.rectTransform );
		text_Clause.rectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, rh);
		text_Clause.rectTransform.anchoredPosition = new Vector2 (0, -rh*0.5f);
		ScrollView.verticalNormalizedPosition = 1f;
	}
}
