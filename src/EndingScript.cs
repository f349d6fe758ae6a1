/*
 * Plays the ending pages as a timed slideshow. OpenUI hides every page and starts a coroutine that
 * shows page 0 and then switches to the next page every nextPageTime seconds. After the last
 * page's interval it closes and either starts the result scenario on GameFrame or, without a
 * GameFrame, restores background music and effects. Close ends it at once the same way but picks a
 * different music track.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class EndingScript : UISingleBase 
{	
	public GameObject[] ending;
	
	[Range(0f,20f)]
	public float nextPageTime;

	private void Awake () 
	{
		base.Awake();
	}
	
	public void OpenUI ()
	{
		base.OpenUI();
		// 지난번에 보던 페이지는 닫고 처음부터
		foreach (GameObject page in ending)
			page.SetActive(false);
		StartCoroutine("ShowEnding");	
	}

	public void Close()
	{
		CloseUI(0.0f);
		
		if (null != GameFrame.Instance) {
			GameFrame.Instance.StartCoroutine("ShowResultScenario", true);
		} else {
			SoundManager.Instance.ShowAudioBGM(SoundManager.AudioBGM.my_little_angry_finger);
			SoundManager.Instance.Effect.gameObject.SetActive(true);
		}   
	}
	
	IEnumerator ShowEnding ()
	{
		int count = 0;
		float time = nextPageTime;
		ending[count].SetActive(true);
		
		while (true) 
		{
			time -= Time.deltaTime;
			
			if (time<=0) 
			{
				
				// With a single page, closing happens after the first interval.
				if (count >= ending.Length-1) 
				{
					CloseUI(0.0f);                    
                    if (null != GameFrame.Instance) {
                        GameFrame.Instance.StartCoroutine("ShowResultScenario", true);
                    } else {
                        SoundManager.Instance.ShowAudioBGM(SoundManager.AudioBGM.scene_BGM_forest);
                        SoundManager.Instance.Effect.gameObject.SetActive(true);
                    }
					break;
				}
				
				ending[count].SetActive(false);
				count ++;
				ending[count].SetActive(true);
				
				time = nextPageTime;
			}
			
			yield return new WaitForEndOfFrame();
		}
	}
}
