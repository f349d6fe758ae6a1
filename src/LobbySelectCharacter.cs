/*
 * Shows the selected character model in the lobby and lets the player spin it by dragging. Start
 * shows the user's current actor. SetSelectedCharacter replaces the model using the actor tables,
 * sets its layer, outline and scale, and starts the idle animation, which Update restarts whenever
 * it stops.
 */
using UnityEngine;
using System.Collections.Generic;


public class LobbySelectCharacter : MonoBehaviour
{
    GameObject character;
    Animation ani;
    bool playingAni;

    bool bTouch;
    Vector3 touchPos;
    Vector2 lastTouchPos;

    List<Renderer> listRenderer = new List<Renderer>();

	void Start ()
    {
        SetSelectedCharacter(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.actorTableID);		
	}

    public void SetSelectedCharacter(int tableID)
    {
        playingAni = false;

        UnityEngine.Object.Destroy(character);
        character = null;

        // Rotation and scale are reset so the scale applied below is not multiplied by the
        // previous character's scale.
        transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        transform.localScale = new Vector3(1f, 1f, 1f);

        // A table ID of 0 falls back to entry 1.
        THActorTable actorTable = Singleton<GTableMng>.Instance.Key2Item<int, THActorTable>((tableID == 0) ? 1 : tableID);

        if (null == actorTable) { return; }

        THActorStateTable actorStateTable = Singleton<GTableMng>.Instance.Key2Item<int, THActorStateTable>(actorTable.actorStateTableID);

        if (null == actorStateTable) { return; }
        
        Singleton<UIMng>.Instance.FindUI<MainMenu_TopCategoryUI>().SetCharacterScript(tableID);
        
        float scale = actorTable.lobbySize;

        GameObject loadedCharacter = SundriesFunc.LoadResource<GameObject>(actorTable.meshName);
        character = SundriesFunc.Instantiate(loadedCharacter, true, 1);
        if (null == character) { return; }
        
        character.transform.SetParent(gameObject.transform);
        character.transform.localEulerAngles = new Vector3(0f, 220f, 0f);
        character.transform.localPosition = Vector3.zero;

        SundriesFunc.ChangeLayer(gameObject, LayerMask.NameToLayer("Actor"));

        listRenderer.Clear();

        listRenderer = SundriesFunc.GetComponentsInChildren<Renderer>(gameObject, null, true);
        foreach (var entry in listRenderer)
        {
            // Renderer.material gives each renderer its own material instance, so these changes
            // affect only this model.
            entry.material.DisableKeyword("TCP2_BUMP");
            entry.material.SetFloat("_Outline", 0.2f);
        }

        transform.localScale = new Vector3(scale, scale, scale);

        ani = character.GetComponentInChildren<Animation>();
        playingAni = true;
        ani.Play("idle");
    }
	
	void Update ()
    {
        if (null == character) { return; }
        
        if (false == ani.isPlaying && playingAni)
        {
            ani.Play("idle");
        }

        // A touch is tracked from the first frame fingers appear until none remain, and only the
        // first touch is read.
        if (false == bTouch && Input.touchCount > 0)
        {
            bTouch = true;
            lastTouchPos = Input.GetTouch(0).position;
        }
        else if (Input.touchCount < 1)
        {
            bTouch = false;
        }

        if (bTouch)
        {   
            Touch touch = Input.GetTouch(0);

            if(touch.phase == TouchPhase.Moved)
            {
                Vector3 currentTouchPos = Input.GetTouch(0).position;
                // Dragging 100 pixels left gives last.x - current.x = 100, which is a 15-degree
                // turn about the local Y axis; dragging right turns the other way.
                transform.Rotate(new Vector3(0, (lastTouchPos.x - currentTouchPos.x) * 0.15f, 0));

                lastTouchPos = Input.GetTouch(0).position;
            }
        }
    }
}
