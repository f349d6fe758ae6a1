using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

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
