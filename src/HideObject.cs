/*
 * Hides the assigned object, ignoring any exception, then sets the tutorial input flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HideObject : MonoBehaviour {
	
	public GameObject		hideObject;

	public void HideBlind() {
		try
		{
			hideObject.SetActive(false);
		}
		catch (Exception)
		{ }

        GameFrame.Instance.tutorialInput = true;
	}
}
