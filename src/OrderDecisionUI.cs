/*
 * Runs a match's order-decision screen: one bar for the local player and one for each other player
 * sweep back and forth until that player's stop value is stored, then each stop value is scored
 * once and the team totals animate toward the new sum. OpenUI reads the match data, places each
 * other player in an ally or enemy slot and restarts a four-second countdown. Update advances the
 * sweeps, calls OnSelect when the countdown ends and scores results. AddOrderPoint and
 * UpdateOrderPoint share the score and DeltaImp fields to animate the totals. OnSelect sends the
 * local stop value.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrderDecisionUI : UISingleBase 
{
    Scrollbar scrollBar;
    Text countLabel;
    Text allyPoint;
    Text enemyPoint;

    Text allyAddPoint;
    Text enemyAddPoint;

    float valueDelta;
    /// <summary>
    /// Local player's score: 0 means not scored yet, and a stored score is at least 1.
    /// </summary>
    int point;

    DeltaImp allyDelta;
    DeltaImp enemyDelta;
    DeltaImp allyAddDelta;
    DeltaImp enemyAddDelta;

    int allyBeginPoint = 0;
    int enemyBeginPoint = 0;

    Text userName;
    Image chrThum;

    class ScrollbarInfo
    {
        public Text userName;
        public Scrollbar scrollBar;
        public float valueDelta;
        public int point;
        public Image chrThum;
        public MatchingTF.UserInfo  userInfo;
    }

    ScrollbarInfo[] scrollBarAlly = new ScrollbarInfo[2];
    ScrollbarInfo[] scrollBarEnemy = new ScrollbarInfo[3];
    
    protected override void Awake() 
	{
        base.Awake ();

        userName = GetUIComponent<Text>("userName");

        // MatchingUIComponent is given each field's own name, and these fields get no other
        // assignment here before they are read.
        MatchingUIComponent<Scrollbar>("scrollBar");
       
        MatchingUIComponent<Text>("countLabel");
        MatchingUIComponent<Text>("allyPoint");
        MatchingUIComponent<Text>("allyAddPoint");
        MatchingUIComponent<Text>("enemyPoint");
        MatchingUIComponent<Text>("enemyAddPoint");

        chrThum = GetUIComponent<Image>("chr_thum/chr_icon");

        listScrollbar.Clear();

        for (int i = 0; i < 2; ++i)
        {
            string strName = string.Format("scrollBarAlly{0}", i+1);
            scrollBarAlly[i] = new ScrollbarInfo();
            scrollBarAlly[i].scrollBar = GetUIComponent<Scrollbar>(strName);
            scrollBarAlly[i].userName = GetUIComponent<Text>(strName + "/userName");
            scrollBarAlly[i].chrThum = GetUIComponent<Image>(strName + "/chr_thum/chr_icon");

            listScrollbar.Add(scrollBarAlly[i]);
        }

        for (int i = 0; i < 3; ++i )
        {
            string strName = string.Format("scrollBarEnemy{0}", i+1);
            scrollBarEnemy[i] = new ScrollbarInfo();
            scrollBarEnemy[i].scrollBar = GetUIComponent<Scrollbar>(strName);
            scrollBarEnemy[i].userName = GetUIComponent<Text>(strName + "/userName");
            scrollBarEnemy[i].chrThum = GetUIComponent<Image>(strName + "/chr_thum/chr_icon");

            listScrollbar.Add(scrollBarEnemy[i]);
        }

        allyPoint.text = "0";
        enemyPoint.text = "0";
    }

    protected override void Start()
    {
        base.Start();
    }

    public override void OpenUI()
    {
        base.OpenUI();

        MatchingTF tf = Singleton<TFMng>.Instance.GetTF<MatchingTF>();

        valueDelta = tf.GetUserInfo(NetworkFrame.Instance.nId).beginOrderValue;

        int myPosIndex = tf.GetUserInfo(NetworkFrame.Instance.nId).posIndex;
        Sprite[]    spritelist = Resources.LoadAll<Sprite>("-UITexture/starfall_ui_atlas");

        userName.text = tf.GetUserInfo(NetworkFrame.Instance.nId).userName;

        // Uses the first sprite whose name contains "thum" and the actor table ID as text; with no
        // match, the previous sprite stays.
        foreach (var s in spritelist)
        {
            if (s.name.Contains("thum") && s.name.Contains(tf.GetUserInfo(NetworkFrame.Instance.nId).actorTableID.ToString()) == true)
            {
                chrThum.sprite = s;

                break;
            }
        }
        

        // Every slot is hidden and cleared before refilling, so players from an earlier opening do
        // not remain.
        foreach (var n in listScrollbar)
        {
            n.scrollBar.gameObject.SetActive(false);
            n.userInfo = null;
            n.point = 0;
        }

        foreach (var n in tf.listUserInfo)
        {
            if (n.nID == NetworkFrame.Instance.nId) continue;

            ScrollbarInfo info = null;

            // Ally positions are compacted around the local player's index: with myPosIndex 1,
            // allies at 0 and 2 go to slots 0 and 1. Enemies use posIndex directly.
            if (n.team == MatchingTF.Team.Ally)
            {
                if (n.posIndex > myPosIndex)
                {
                    info = scrollBarAlly[n.posIndex-1];
                }
                else
                {
                    info = scrollBarAlly[n.posIndex];
                }
            }
            else
            {
                info = scrollBarEnemy[n.posIndex];
            }

            info.scrollBar.gameObject.SetActive(true);
            info.valueDelta = n.beginOrderValue;
            info.userInfo = n;

            info.userName.text = info.userInfo.userName;

            foreach (var s in spritelist)
            {
                if (s.name.Contains("thum") && s.name.Contains(n.actorTableID.ToString()) == true)
                {
                    info.chrThum.sprite = s;

                    break;
                }
            }
        }

        // Reset the totals and hide both +N labels by zeroing alpha. Setting point to 0 lets
        // Update score the new local result, and the countdown restarts at four seconds.
        allyBeginPoint = enemyBeginPoint = 0;

        {
            var color = allyAddPoint.color;
            color.a = 0.0f;
            allyAddPoint.color = color;

            color = enemyAddPoint.color;
            color.a = 0.0f;
            enemyAddPoint.color = color;

            point = 0;

            autoStopDelta = 4.0f;
        }

        // A sibling index past the child count puts this panel last among its siblings, so it
        // draws over them.
        trans.SetSiblingIndex(1000);
    }

    protected override void Update()
    {
        base.Update();

        MatchingTF tf = Singleton<TFMng>.Instance.GetTF<MatchingTF>();

        float value = tf.GetUserInfo(NetworkFrame.Instance.nId).resultOrderValue;
        
        if (value == float.MinValue)
        {
            // float.MinValue means no stop value is stored yet. At zero, OnSelect is called every
            // frame until the result arrives, and the label shows the seconds left, rounded.
            autoStopDelta -= Time.deltaTime;
            if(autoStopDelta <= 0.0f)
            {
                OnSelect();
            }

            autoStopDelta = Mathf.Max(0.0f, autoStopDelta);

            countLabel.text = string.Format("{0:0}", autoStopDelta);
        }

        if ( value == float.MinValue )
        {
            valueDelta += Time.deltaTime * 3.0f;
            value = valueDelta % 2.0f;
        }
        else
        {
            // Scored once: the score peaks at 100 when the value's fraction is 0.5 and drops
            // toward 0 at whole numbers, e.g. 0.25 gives (1 - |0.25*2 - 1|) * 100 = 50. The floor
            // of 1 keeps a score of 0 from looking unscored and being added again.
            if (point == 0)
            {
                point = (int)((1.0f - Mathf.Abs((value % 1.0f) * 2.0f - 1.0f)) * 100.0f);
                point = Mathf.Max(1, point);

                AddOrderPoint(MatchingTF.Team.Ally, point);
            }
        }

        // Folds 0..2 into a back-and-forth position: 1.4 shows as 0.6. The phase grows 3 per
        // second, so one sweep there and back takes about 0.67 seconds.
        scrollBar.value = value > 1.0f ? (2.0f - value) : value;

        foreach (var n in listScrollbar)
        {
            if (n.userInfo == null) continue;

            value = n.userInfo.resultOrderValue;
            if(value == float.MinValue )
            {
                n.valueDelta += Time.deltaTime * 3.0f;
                value = n.valueDelta % 2.0f;
            }
            else
            {
                if(n.point == 0)
                {
                    n.point = (int)((1.0f - Mathf.Abs((value % 1.0f) * 2.0f - 1.0f)) * 100.0f);
                    n.point = Mathf.Max(1, n.point);

                    AddOrderPoint(n.userInfo.team, n.point);
                }
            }

            n.scrollBar.value = value > 1.0f ? (2.0f - value) : value;
        }

        UpdateOrderPoint();
    }

    /// <summary>
    /// Starts the count animation for the team that just gained value. Both branches leave the
    /// begin point at the team total minus value, i.e. the total before this score: for allies, own
    /// point plus ally slot points; for enemies, enemy slot points. It must run after the new score
    /// is stored, because those sums already include it.
    /// </summary>
    void AddOrderPoint(MatchingTF.Team team, int value)
    {
        switch(team)
        {
            case MatchingTF.Team.Ally:
                allyBeginPoint = point;

                allyDelta = new DeltaImp(value/100.0f, DeltaImp.VariationType.Decrease);
                allyAddDelta = new DeltaImp(1.0f, DeltaImp.VariationType.Decrease);
                allyAddPoint.text = string.Format("+{0}", value);
                allyBeginPoint -= value;
                break;
            case MatchingTF.Team.Enemy:
                enemyBeginPoint = 0;
                enemyDelta = new DeltaImp(value/100.0f, DeltaImp.VariationType.Decrease);
                enemyAddDelta = new DeltaImp(1.0f, DeltaImp.VariationType.Decrease);
                enemyAddPoint.text = string.Format("+{0}", value);
                enemyBeginPoint -= value;
                break;
        }

        foreach(var n in listScrollbar)
        {
            if (n.userInfo == null) continue;

            switch (n.userInfo.team)
            {
                case MatchingTF.Team.Ally:
                    allyBeginPoint += n.point;
                    break;
                case MatchingTF.Team.Enemy:
                    enemyBeginPoint += n.point;
                    break;
            }
        }
    }

    /// <summary>
    /// Recomputes both totals each frame, with the local point counted for allies. While a
    /// DeltaImp's Update returns true, the label shows total - (total - begin) * ratio: with begin
    /// 40, total 90 and ratio 0.5 it shows 65, ratio 1 shows the old total and ratio 0 the new one.
    /// </summary>
    void UpdateOrderPoint()
    {
        int allyValue = point;
        int enemyValue = 0;

        foreach(var n in listScrollbar)
        {
            if (n.userInfo == null) continue;

            switch (n.userInfo.team)
            {
                case MatchingTF.Team.Ally:
                    allyValue += n.point;
                    break;
                case MatchingTF.Team.Enemy:
                    enemyValue += n.point;
                    break;
            }
        }

        if (allyDelta != null && allyDelta.Update())
        {
            int showValue = (int)(allyValue - (allyValue - allyBeginPoint) * allyDelta.ratio);
            allyPoint.text = showValue.ToString();
        }
        if(allyAddDelta != null && allyAddDelta.Update())
        {
            var color = allyAddPoint.color;
            color.a = allyAddDelta.ratio;
            allyAddPoint.color = color;
        }
        if (enemyDelta != null && enemyDelta.Update())
        {
            int showValue = (int)(enemyValue - (enemyValue - enemyBeginPoint) * enemyDelta.ratio);
            enemyPoint.text = showValue.ToString(); ;
        }
        if(enemyAddDelta != null && enemyAddDelta.Update())
        {
            var color = enemyAddPoint.color;
            color.a = enemyAddDelta.ratio;
            enemyAddPoint.color = color;
        }
    }

    float autoStopDelta = 4.0f;

    System.Collections.Generic.List<ScrollbarInfo> listScrollbar = new System.Collections.Generic.List<ScrollbarInfo>();

    /// <summary>
    /// Sends the same valueDelta % 2 that Update is showing, unless a result is already stored.
    /// Until the result comes back, repeated calls, such as those from the countdown, send again.
    /// </summary>
    public void OnSelect()
    {
        MatchingTF tf = Singleton<TFMng>.Instance.GetTF<MatchingTF>();

        float v = tf.GetUserInfo(NetworkFrame.Instance.nId).resultOrderValue;
        if (v != float.MinValue)
            return;

        Singleton<TFMng>.Instance.GetTF<MatchingTF>().RequestOrderDecision(valueDelta % 2.0f);
    }
}
