/*
 * Plays a paged cutscene for a stage. OpenUI decides whether an intro or outro script applies,
 * swaps the active camera, loads that script's column from one of four scenario tables into
 * MessageList, and hands off to ShowScenario. Each page is parsed into up to three character
 * slots, a title and body text; sprites are loaded and animated by coroutines while ShowText types
 * the body out. TouchScreen drives paging through the shared flags TouchTextBox and
 * ShowTextMessage: the first tap finishes typing and animations, the next advances PageCount.
 * Reaching the end, a Pass page or skipping either starts the game through GameStart or, for an
 * outro, closes the scene and shows the ending or the battle-end result.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class MainMenu_ScenarioUI : UISingleBase
{
    public Sprite[] CharacterAtlas;
    /// <summary>
    /// Member names are sprite file prefixes under chr_sprite; GetCharacterName maps table IDs 1 to
    /// 15 onto them, and Nooe is never returned.
    /// </summary>
    enum CharacterName
    {
        Nooe,
        Dovermann_,
        Zantino_,
        Ravera_,
        Fi_,
        Wi_,
        Drachrome_,
        Questian_,
        Igrh_,
        Giant_A_1_,
        Giant_A_2_,
        Giant_B_1_,
        Giant_B_2_,
        Dog_,    //animal
        Wolf_
    }
   
    private Image             Image_Background;         ///< 배경 이미지 
    private Image             Image_Left_Character;     ///< 왼쪽 캐릭터 이미지
    private Image             Image_Center_Character;   ///< 가운데 캐릭터 이미지
    private Image             Image_Right_Character;    ///< 오른쪽 캐릭터 이미지
    
    private Text              Text_Title;               ///< 나레이션 타이틀 
    private Text              Text_Message;             ///< 나레이션 텍스트
   
    private string[]          MessageList;              ///< 나레이션 메시지 저장 리스트
    /// <summary>
    /// Index into MessageList of the page on screen; TouchScreen increments it and ShowScenario
    /// reads it.
    /// </summary>
    private int               PageCount;                ///< 텍스트 페이지 카운팅
    /// <summary>
    /// Set by the first tap on a page; every animation coroutine checks it each frame and jumps
    /// straight to its final state.
    /// </summary>
    private bool              TouchTextBox;             ///< 텍스트 박스 터치 유무  
    /// <summary>
    /// True once the page's text is fully shown, either because ShowText finished or because of a
    /// tap; ShowText's typing loop stops as soon as it is true, and TouchScreen only advances the
    /// page when it already is.
    /// </summary>
    private bool              ShowTextMessage;          ///< 텍스트 출력중 유무
    private int               TextLength;               ///< 텍스트 길이

    /// <summary>
    /// Splits the command part of a page into slot tokens: indexes 0 to 2 are the left, center and
    /// right characters, index 3 is the title.
    /// </summary>
    private char[] EventCut = new char[1] { ']' };
    /// <summary>
    /// Splits a page into its command part and its body text; ShowScenario reads pieces 0 and 1.
    /// </summary>
    private char[] MessageCut = new char[1] { '@' };

    /// <summary>
    /// Kept with stageTableID so GameStart can hand both to MatchingTF.SetScenarioStage.
    /// </summary>
    private int actorTableID;
    private int stageTableID;

    /// <summary>
    /// Resting x positions of the left, center and right slots; every character move and fade uses
    /// y 170.
    /// </summary>
    private float[] endPositionList = new float[3] { -800, 0 , 800 };
    /// <summary>
    /// Set in OpenUI; decides whether skipping or an EndScenario page leads to the ending or battle
    /// result instead of starting the game.
    /// </summary>
    private bool IsOutro = false;

    private string language;

    protected override void Awake()
    {
        base.Awake();
        // The names passed match the private Image and Text fields that the rest of the class
        // reads, so these lookups must run before OpenUI.
        MatchingUIComponent<Image>("Image_Background");
        MatchingUIComponent<Image>("Image_Left_Character");
        MatchingUIComponent<Image>("Image_Center_Character");
        MatchingUIComponent<Image>("Image_Right_Character");
        MatchingUIComponent<Text>("Text_Title");
        MatchingUIComponent<Text>("Text_Message");
    }

    /// <summary>
    /// stageNum keys THStageTable and also picks the script; resultScenaro selects the outro script
    /// instead of the intro.
    /// </summary>
    public void OpenUI(int stageNum, bool resultScenaro = false, int preClearMap = 0)
    {
        IsOutro = resultScenaro;

        THStageTable stage = Singleton<GTableMng>.Instance.Key2Item<int, THStageTable>(stageNum);
        actorTableID = stage.actorStateID;
        stageTableID = stageNum;

        // A preClearMap of 0 means the saved last cleared map is used. A stage is a first play
        // only when it lies above it: last clear 1005 with stageNum 1006 gives first true,
        // stageNum 1005 gives false.
        if(preClearMap == 0)
        {
            preClearMap = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.lastClearMap;
        }
        bool first = preClearMap >= stageNum ? false : true;

        // A replayed stage skips its outro entirely through OnSkipButton; a replayed intro falls
        // through and is read from the second table pair below.
        if (!first)
        {
            if (resultScenaro)
            {
                OnSkipButton();
                return;
            }
        }
        
        // Render settings go to whichever frame exists, lobby first, so the same panel works
        // before a match and after it.
        if (LobbyFrame.Instance != null)
        {
            LobbyFrame.Instance.SetRenderSetting(stageNum);
        }
        else if (GameFrame.Instance != null)
        {
            GameFrame.Instance.SetRenderSetting(stageNum);
        }

        // Hands rendering and audio to the scenario camera by disabling every object whose name
        // contains Main Camera and enabling every one containing Scene_Camera; CloseScenarioInGame
        // undoes this.
        foreach (Transform t in FindObjectsOfType<Transform>())
        {
            if (t.name.Contains("Main Camera"))
            {
                t.GetComponent<Camera>().enabled = false;
                t.GetComponent<AudioListener>().enabled = false;
            }

            if (t.name.Contains("Scene_Camera"))
            {
                t.GetComponent<Camera>().enabled = true;
                t.GetComponent<AudioListener>().enabled = true;
            }
        }

        string scriptName = null;
        if (resultScenaro)
        {
            // The script name returned here is used below as the name of a field on each scenario
            // table row.
            scriptName = Singleton<TFMng>.Instance.GetTF<MatchingTF>().GetScenarioOutro(stageNum);
        }
        else
        {
            scriptName = Singleton<TFMng>.Instance.GetTF<MatchingTF>().GetScenarioIntro(stageNum);
        }

        // No script for this stage means nothing to show, so it goes straight to the skip result
        // before base.OpenUI makes the panel visible.
        if (scriptName == null)
        {
            OnSkipButton();
            return;
        }

        base.OpenUI();

        // The table pair is chosen by language, English versus any other setting, and then by
        // first: first plays use THScenarioTable or its English twin, replays use the tables
        // ending in 2.
        string language = PlayerPrefs.GetString("Language");
        if (language != "English")
        {
            if (first)
            {
                GTable scenario = Singleton<GTableMng>.Instance.GetTable<THScenarioTable>();
                MessageList = new string[scenario.itemCount];
                // Row keys start at 1 and row i lands in slot i - 1, so page 0 is row 1. The loop
                // stops at the first empty entry, leaving later slots null, which ShowScenario
                // treats as the end of the script.
                for (int i = 1; i < scenario.itemCount; i++)
                {
                    var row = Singleton<GTableMng>.Instance.Key2Item<int, THScenarioTable>(i);
                    if (GetStage(row, scriptName).Length < 1)
                    {
                        break;
                    }
                    MessageList[i - 1] = GetStage(row, scriptName);
                }
            }
            else
            {
                GTable scenario = Singleton<GTableMng>.Instance.GetTable<THScenarioTable2>();
                MessageList = new string[scenario.itemCount];
                for (int i = 1; i < scenario.itemCount; i++)
                {
                    var row = Singleton<GTableMng>.Instance.Key2Item<int, THScenarioTable2>(i);
                    if (GetStage2(row, scriptName).Length < 1)
                    {
                        break;
                    }
                    MessageList[i - 1] = GetStage2(row, scriptName);
                }
            }
        }
        else
        {
            if (first)
            {
                GTable scenario = Singleton<GTableMng>.Instance.GetTable<THScenarioTableEnglish>();
                MessageList = new string[scenario.itemCount];
                for (int i = 1; i < scenario.itemCount; i++)
                {
                    var row = Singleton<GTableMng>.Instance.Key2Item<int, THScenarioTableEnglish>(i);
                    if (GetStageEnglist(row, scriptName).Length < 1)
                    {
                        break;
                    }
                    MessageList[i - 1] = GetStageEnglist(row, scriptName);
                }
            }
            else
            {
                GTable scenario = Singleton<GTableMng>.Instance.GetTable<THScenarioTable2English>();
                MessageList = new string[scenario.itemCount];
                for (int i = 1; i < scenario.itemCount; i++)
                {
                    var row = Singleton<GTableMng>.Instance.Key2Item<int, THScenarioTable2English>(i);
                    if (GetStage2English(row, scriptName).Length < 1)
                    {
                        break;
                    }
                    MessageList[i - 1] = GetStage2English(row, scriptName);
                }
            }
        }

        ShowScenario();
    }

    /// <summary>
    /// Two-step tap: while text is still typing, the tap only raises both flags so ShowText prints
    /// the full page and running animations snap to their end; a tap on a finished page clears the
    /// flags and shows the next page.
    /// </summary>
    public void TouchScreen()
    {
        if (!ShowTextMessage)
        {
            TouchTextBox = true;
            ShowTextMessage = true;
            return;
        }

        TouchTextBox = false;
        ShowTextMessage = false;
        PageCount++;
        ShowScenario();
    }

    public void GameStart()
    {
        // Marks the session as coming from a scenario and stores the IDs before starting the
        // lobby's StartGameScene coroutine by name, so LobbyFrame.Instance must exist here.
        Singleton<NetworkCommon.SessionManager>.Instance.IsScenario = true;
        Singleton<TFMng>.Instance.GetTF<MatchingTF>().SetScenarioStage(actorTableID, stageTableID);
        LobbyFrame.Instance.StartCoroutine("StartGameScene");
    }

    /// <summary>
    /// 시나리오 건너뛰기
    /// </summary>
    public void OnSkipButton()
    {
        // An outro for stage 1101 leads to the ending UI; other outros close the panel and, inside
        // a match, restore the main camera and show the battle end. Skipping an intro starts the
        // game.
        if (IsOutro)
        {
            if (stageTableID == 1101)
            {
                CloseUI(0.0f);
                Singleton<UIMng>.Instance.FindUI<EndingScript>().OpenUI();
            }
            else
            {
                CloseUI(0.0f);

                if (GameFrame.Instance != null)
                {
                    CloseScenarioInGame();
                    GameFrame.Instance.ShowBattleEndAction();
                }
            }
        }
        else
        {
            GameStart();
        }
    }

    /// <summary>
    /// 게임 중에 호출된 경우 씬을 닫아준다.
    /// </summary>
    private void CloseScenarioInGame()
    {
        // Reverse of the camera swap in OpenUI: Main Camera objects regain their camera and audio
        // listener, Scene_Camera objects lose theirs.
        foreach (Transform t in FindObjectsOfType<Transform>())
        {
            if (t.name.Contains("Main Camera"))
            {
                t.GetComponent<Camera>().enabled = true;
                t.GetComponent<AudioListener>().enabled = true;
            }

            if (t.name.Contains("Scene_Camera"))
            {
                t.GetComponent<Camera>().enabled = false;
                t.GetComponent<AudioListener>().enabled = false;
            }
        }
    }

    /// <summary>
    /// 시나리오 표시
    /// 입력 양식에 따라 출력
    /// </summary>
    private void ShowScenario()
    {
        // The end is reached when the index runs past MessageList or hits a null or empty slot
        // left by the loading loop; page 0 is never checked.
        if (PageCount > 0 && (PageCount >= MessageList.Length || string.IsNullOrEmpty(MessageList[PageCount])))
        {
            GameStart();
            return; 
        }

        // Piece 0 holds the slot commands and piece 1 the body passed to ShowText, so every page
        // that is not Pass or EndScenario needs an @ separator.
        var strMsg = MessageList[PageCount].Split(MessageCut);
        if (strMsg.Length > 0 && strMsg[0].Contains("Pass"))
        {
            GameStart();
            return;
        }

        if(strMsg.Length > 0 && strMsg[0].Contains("EndScenario"))
        {
            // Stage 1101's outro opens the ending; otherwise, inside a match, cameras are restored
            // and the battle end shown before the panel closes.
            if (IsOutro && stageTableID == 1101)
            {
                CloseUI(0.0f);
                Singleton<UIMng>.Instance.FindUI<EndingScript>().OpenUI();
            }
            else
            {
                if (GameFrame.Instance != null)
                {
                    CloseScenarioInGame();
                    GameFrame.Instance.ShowBattleEndAction();
                }
                CloseUI(0.0f);
            }
            
            return;
        }

        // Tokens at indexes 0 to 2 that are shorter than three characters, an empty title, and any
        // index above 3 all reach HideCharacterObject, which only acts on 0 to 2.
        string[] command = strMsg[0].Split(EventCut);
        for (int i = 0; i < command.Length; i++)
        {
            // 영웅 이미지
            if (command[i].Length > 2 && i < 3)
            {
                // A token is one leading character followed by id_kind_event_time, with an
                // optional fifth piece that mirrors the sprite. For example, text after the first
                // character of 3_1_1_0.5 loads Ravera_Action1 and slides it in from the left over
                // 0.5 seconds, unmirrored.
                string[] characterinfo = command[i].Split('_');
                characterinfo[0] = characterinfo[0].Substring(1); // 캐릭터 ID
                bool turn = false;

                if (characterinfo.Length > 4)
                {
                    turn = true;
                }

                SetCharacterImage(i, int.Parse(characterinfo[0]), int.Parse(characterinfo[1])); // 캐릭터 이미지
                ShowCharacterEvent(i, int.Parse(characterinfo[2]), float.Parse(characterinfo[3]), turn); // 캐릭터 액션
            }
            // 제목
            else if (string.IsNullOrEmpty(command[i]) == false && i == 3)
            {
                // The title drops its first character; text containing ? shows ???, a number n
                // shows string 200000 + n (so 3 shows 200003), and anything int.Parse rejects is
                // shown as written through the catch.
                string title = command[i].Substring(1);
                int titleID = 0;
                try
                {
                    if (title.Contains("?"))
                    {
                        Text_Title.text = "???";
                    }
                    else
                    {
                        titleID = int.Parse(title);
                        Text_Title.text = Singleton<StringMng>.Instance.GetString(200000 + titleID);
                    }
                }
                catch
                {
                    Text_Title.text = title;
                }

                //제목에 맞춰 캐릭터 액션 구현
                for (int j = 0; j < 3; j++)
                {
                    // Each slot's character ID is compared with the title cut before any ?;
                    // non-matching slots move to sibling index 1 and turn dark grey.
                    // GetCharacterImage resets the colour to white on every call, so the grey has
                    // to be set after it.
                    string[] characterinfo = command[j].Split('_');
                    if (title.Contains("?"))
                    {
                        title = title.Substring(0, title.IndexOf("?"));
                    }
                    if (characterinfo[0].Substring(1, characterinfo[0].Length - 1) != title)
                    {
                        GetCharacterImage(j).transform.SetSiblingIndex(1);
                        GetCharacterImage(j).color = new Color(0.33f, 0.33f, 0.33f, 1);
                    }
                }
            }
            else
            {
                HideCharacterObject(i);
            }
        }
        // Typing starts only after all slot events are launched and runs alongside their
        // coroutines.
        StartCoroutine("ShowText", strMsg[1]);
    }

    /// <summary>
    /// 캐릭터 이벤트 표시
    /// </summary>
    /// <param name="position"> 포지션 </param>
    /// <param name="eventID"> 이벤트 </param>
    /// <param name="time"> 출력 시간 </param>
    /// <param name="turn"> 이미지 반전 유무 </param>
    private void ShowCharacterEvent(int position, int eventID, float time, bool turn)
    {
        float startPosition = 0.0f;
        GameObject character = GetCharacterImage(position).gameObject;

        // The Image is reused across pages, so the scale is reset when the token has no mirror
        // piece.
        if (turn)
        {
            character.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            character.transform.localScale = new Vector3(1, 1, 1);
        }

        // Off-screen edges are x -2400 and 2400. Events 1 and 3 enter from the left or right to
        // the slot's resting x, 2 and 4 leave from the current x, 5 and 6 snap to the resting x
        // and then 5 fades in from alpha 0 while 6 fades out from alpha 1, and 7 shakes in place;
        // 0 and unknown IDs leave the image untouched.
        switch (eventID)
        {
            ////기본 이미지
            case 0:
                break;
                ////왼쪽에 등장
            case 1:
                startPosition = -2400.0f;
                character.GetComponent<RectTransform>().localPosition = new Vector3(startPosition, 170, 0);
                StartCoroutine(ShowMoveAction(character, position, time, startPosition, endPositionList[position], true));
                break;
                ////왼쪽으로 퇴장
            case 2:
                Vector3 movePosition = character.GetComponent<RectTransform>().localPosition;
                startPosition = movePosition.x;

                StartCoroutine(ShowMoveAction(character, position, time, startPosition, -2400, false));
                break;
                ////오른쪽에 등장
            case 3:
                startPosition = 2400f;
                character.GetComponent<RectTransform>().localPosition = new Vector3(startPosition, 170, 0);
                StartCoroutine(ShowMoveAction(character, position, time, startPosition, endPositionList[position], false));
                break;
                ////오른쪽으로 퇴장
            case 4:
                startPosition = character.GetComponent<RectTransform>().localPosition.x;
                StartCoroutine(ShowMoveAction(character, position, time, startPosition, 2400f, true));
                break;
                ////캐릭터 사라지기
            case 5:
                character.GetComponent<RectTransform>().localPosition = new Vector3(endPositionList[position], 170, 0);
                StartCoroutine(ShowAlphaAction(GetCharacterImage(position), time, true));
                break;
                ////캐릭터 나타나기
            case 6:
                character.GetComponent<RectTransform>().localPosition = new Vector3(endPositionList[position], 170, 0);
                StartCoroutine(ShowAlphaAction(GetCharacterImage(position), time, false));
                break;
                ////캐릭터 흔들림
            case 7:
                StartCoroutine(ShowShakeAction(character, position, time));
                break;
        }
    }

    /// <summary>
    /// 캐릭터 흔들림
    /// </summary>
    /// <param name="character"> 캐릭터 </param>
    /// <param name="position"> 포지션 </param>
    /// <param name="time"> 이동 시간 </param>
    private IEnumerator ShowShakeAction(GameObject character, int position, float time)
    {
        // Jitters the image by up to 30 units on each axis every frame for time seconds, then
        // restores the saved position; a tap ends it at once.
        float alpha = 0;

        Vector3 localPosition = character.GetComponent<RectTransform>().localPosition;

        while (true)
        {
            alpha += Time.deltaTime / time;

            if (TouchTextBox)
            {
                alpha = 1;
            }

            character.GetComponent<RectTransform>().localPosition = 
                new Vector3(localPosition.x + UnityEngine.Random.Range(-30f, 30f), 
                            localPosition.y + UnityEngine.Random.Range(-30f, 30f), 0);

            if (alpha >= 1)
            {
                character.GetComponent<RectTransform>().localPosition = localPosition;
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// 캐릭터 알파값 변경
    /// </summary>
    /// <param name="character"> 캐릭터 이미지 </param>
    /// <param name="time"> 알파값 변경 시간 </param>
    private IEnumerator ShowAlphaAction(Image character, float time, bool visible)
    {
        // visible true fades alpha from 0 up to 1, false from 1 down to 0; the colour stays white
        // throughout, and a tap jumps to the final alpha.
        float alpha = 0;

        if (!visible)
        {
            alpha = 1;
        }

        character.color = new Color(1, 1, 1, alpha);

        while (true)
        {
            if (visible)
            {
                alpha += Time.deltaTime / time;

                if (TouchTextBox)
                {
                    alpha = 1;
                }


                character.color = new Color(1, 1, 1, alpha);

                if (alpha >= 1)
                {
                    alpha = 1;
                    character.color = new Color(1, 1, 1, alpha);

                    break;
                }
            }
            else
            {
                alpha -= Time.deltaTime / time;

                if (TouchTextBox)
                {
                    alpha = 0;
                }

                character.color = new Color(1, 1, 1, alpha);

                if (alpha <= 0)
                {
                    alpha = 0;
                    character.color = new Color(1, 1, 1, alpha);
                    break;

                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Moves x from startPosition to endPosition at y 170 and snaps to endPosition once progress
    /// reaches 1; moveRight does not change the result, since both branches end the same way.
    /// </summary>
    private IEnumerator ShowMoveAction(GameObject character, int position, float time, float startPosition, float endPosition, bool moveRight)
    {
        float alpha = 0;

        while (true)
        {
            // Progress grows by frame time over duration: with time 0.5 at 60 frames per second it
            // reaches 1 after about 30 frames, and a time of 0 gives infinite progress, finishing
            // on the first frame.
            alpha += Time.deltaTime / time;

            if(TouchTextBox)
            {
                alpha = 1;
            }

            character.GetComponent<RectTransform>().localPosition = 
                new Vector3(Mathf.Lerp(startPosition, endPosition, alpha), 170, 0);

            if (moveRight)
            {
                if (alpha >= 1)
                {
                    character.GetComponent<RectTransform>().localPosition = new Vector3(endPosition, 170, 0);
                    break;
                }
            }
            else
            {
                if (alpha >= 1)
                {
                    character.GetComponent<RectTransform>().localPosition = new Vector3(endPosition, 170, 0);
                    break;
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// 캐릭터 이미지 변경
    /// </summary>
    /// <param name="position"> 변경할 캐릭터 위치 </param>
    /// <param name="characterID"> 캐릭터 ID </param>
    /// <param name="kind"> Action1, 2, 평타 이미지 </param>
    private void SetCharacterImage(int position, int characterID, int kind)
    {                   
        // The path is the name prefix plus the kind, so character 2 with kind 2 loads
        // chr_sprite/Zantino_Action2; passing show true re-enables a slot that an earlier page
        // hid.
        string path = GetCharacterName(characterID) + GetCharacterKind(kind);
        Sprite sprite = Resources.Load<Sprite>("chr_sprite/" + path);

        GetCharacterImage(position, true).sprite = sprite; 
    }

    /// <summary>
    /// 캐릭터 이름 호출
    /// </summary>
    /// <param name="idx"> 캐릭터 ID </param>
    private string GetCharacterName(int idx)
    {
        // IDs outside 1 to 15 return null.
        switch (idx)
        {
            case 1: return CharacterName.Dovermann_.ToString();
            case 2: return CharacterName.Zantino_.ToString();
            case 3: return CharacterName.Ravera_.ToString(); 
            case 4: return CharacterName.Fi_.ToString();
            case 5: return CharacterName.Wi_.ToString();
            case 6: return CharacterName.Drachrome_.ToString();
            case 7: return CharacterName.Questian_.ToString();
            case 8: return CharacterName.Igrh_.ToString();
            case 9: return CharacterName.Giant_A_1_.ToString();
            case 10: return CharacterName.Giant_A_2_.ToString();
            case 11: return CharacterName.Giant_B_1_.ToString();
            case 12: return CharacterName.Giant_B_2_.ToString();
            case 13: return CharacterName.Dog_.ToString();
            case 14: return CharacterName.Wolf_.ToString();
            case 15: return CharacterName.Giant_B_2_.ToString();
            default: return null;
        }
    }

    /// <summary>
    /// Action1, 2, 평타 이미지 호출
    /// </summary>
    /// <param name="idx"> 이미지 종류 </param>
    private string GetCharacterKind(int idx)
    {
        // Kinds other than 0 to 2 give an empty suffix, leaving only the name prefix in the sprite
        // path.
        string str = string.Empty;
        switch (idx)
        {
            case 0: str = "Default"; break;
            case 1: str = "Action1"; break;
            case 2: str = "Action2"; break;
        }
        return str;
    }

    /// <summary>
    /// 원하는 캐릭터 이미지 컴포넌트 반환
    /// </summary>
    /// <param name="idx"> 이미지 종류 </param>
    private Image GetCharacterImage(int idx, bool show = false)
    {
        // Every call resets the chosen slot to opaque white, even when show is false; only the
        // enabling depends on show. Indexes other than 0 to 2 return null.
        switch (idx)
        {
            case 0:
                if(show)
                Image_Left_Character.enabled = true;
                Image_Left_Character.color = new Color(1, 1, 1, 1);

                return Image_Left_Character;
            case 1: 
                if (show)
                Image_Center_Character.enabled = true;
                Image_Center_Character.color = new Color(1, 1, 1, 1);
                return Image_Center_Character;
            case 2: 
                if (show)
                Image_Right_Character.enabled = true;
                Image_Right_Character.color = new Color(1, 1, 1, 1);
                return Image_Right_Character;
        }
        return null;
    }

    /// <summary>
    /// 캐릭터 숨기기
    /// </summary>
    /// <param name="position"> 캐릭터 위치 </param>
    private void HideCharacterObject(int position)
    {
        // Only disables the Image; its position, scale and sprite stay as they were for the next
        // page that uses the slot.
        switch (position)
        {
            case 0:
                Image_Left_Character.enabled = false;
                break;
            case 1:
                Image_Center_Character.enabled = false;
                break;
            case 2:
                Image_Right_Character.enabled = false;
                break;
        }
    }

    /// <summary>
    /// 텍스트 표시 메소드
    /// </summary>
    /// <param name="msg"> 전문 </param>
    private IEnumerator ShowText(string msg)
    {
        
        // The body's first character is never shown: every 0.05 seconds one more character after
        // it is revealed. For example, msg xHi shows an empty string, then H, then Hi.
        TextLength = msg.Length;

        int length = 0;
        // The loop ends when ShowTextMessage turns true, either here once every character is out
        // or because of a tap, after which the full text is set below.
        while (!ShowTextMessage)
        {
            if (length < TextLength)
            {
                length++;
                Text_Message.text = msg.Substring(1, length - 1);
                yield return new WaitForSeconds(0.05f);
            }
            else
            {
                ShowTextMessage = true;
            }
        }

        // An empty body would make Substring(1, -1) throw, so it is shown as empty instead.
        if (msg.Length < 1)
        {
            Text_Message.text = string.Empty;
        }
        else
        {
            Text_Message.text = msg.Substring(1, TextLength - 1);
        }
    }

    /// <summary>
    /// 스테이지 별 시나로오 호출 메소드
    /// class scenario 
    /// string stage - scenarioIntro class_stage_number
    /// </summary>
    /// <param name="scenario"> 스코프 </param>
    /// <param name="stage"> 스테이지 </param>
    private string GetStage(THScenarioTable scenario, string stage)
    {
        // Reads the row's public field whose name equals the script name and returns null when no
        // such field exists; GetStage2, GetStageEnglist and GetStage2English do the same for the
        // other three row types.
        var field = scenario.GetType().GetField(stage);
        if (field == null)
            return null;

        return (string)field.GetValue(scenario);
    }

    private string GetStage2(THScenarioTable2 scenario, string stage)
    {
        var field = scenario.GetType().GetField(stage);
        if (field == null)
            return null;

        return (string)field.GetValue(scenario);
    }

    private string GetStageEnglist(THScenarioTableEnglish scenario, string stage)
    {
        var field = scenario.GetType().GetField(stage);
        if (field == null)
            return null;

        return (string)field.GetValue(scenario);
    }

    private string GetStage2English(THScenarioTable2English scenario, string stage)
    {
        var field = scenario.GetType().GetField(stage);
        if (field == null)
            return null;
        
        return (string)field.GetValue(scenario);
    }
}
