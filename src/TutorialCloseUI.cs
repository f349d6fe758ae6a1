/*
 * Keeps a tutorial panel hidden once closed, storing a per-name flag in PlayerPrefs.
 */
using UnityEngine;

public class TutorialCloseUI : MonoBehaviour {
	void OnEnable () {
        gameObject.SetActive((PlayerPrefs.GetInt(gameObject.name,0) == 0) );
	}

    public void CloseUI(GameObject obj)
    {
        PlayerPrefs.SetInt(obj.name, 1);
        obj.SetActive(false);
    }
}
