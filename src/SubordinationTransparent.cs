/*
 * Adds no behaviour beyond the base class Awake and Update.
 */
using UnityEngine;

public class SubordinationTransparent : MonoBehaviourEx 
{
	protected override void Awake ()
	{
		base.Awake ();
	}
	
	protected override void Update () 
	{
		base.Update ();
	}	
}
