/*
 * Sends and receives chat emote bubbles in battle. A local pick updates this player's bubble and
 * relays the icon number over the session. A relay packet from the other side animates the
 * opponent bubble. Awake creates the message listener, and OnDestroy finalizes it.
 */
using NetworkCommon;
using UnityEngine;
using UnityEngine.UI;

public class ChatIcon : UISingleBase, IMessageListener
{
	public Animator ChatListAnimator;

	public Animator ReceiveBubbleAnimator;

	public Image BubbleIcon;

	public Image BubbleIcon2;

	private bool showList;

	public Sprite[] icon;

	public NetworkCommon.MessageListener Listener
	{
		get;
		private set;
	}

	protected override void Awake()
	{
		base.Awake();
		this.Listener = new NetworkCommon.MessageListener(this);
	}

	protected override void Start()
	{
		base.Start();
	}

	private void OnDestroy()
	{
		base.OnDestroy();
		if (this.Listener != null)
		{
			this.Listener.Finalization();
			this.Listener = null;
		}
	}

	/// <summary>
	/// Each call flips showList and fires the open or close trigger to match.
	/// </summary>
	public void ShowChatList()
	{
		if (!this.showList)
		{
			this.showList = true;
			this.ChatListAnimator.SetTrigger("ShowChatList");
		}
		else
		{
			this.showList = false;
			this.ChatListAnimator.SetTrigger("None");
		}
	}

	/// <summary>
	/// iconNumber is 1-based: icon 1 uses icon[0]. The same number is sent unchanged in the relay
	/// packet.
	/// </summary>
	public void SendBubble(int iconNumber)
	{
		this.showList = false;
		this.ChatListAnimator.SetTrigger("SendBubble");
		this.BubbleIcon.sprite = this.icon[iconNumber - 1];
		Singleton<SessionManager>.Instance.SendPacket(eCommand.RelayPacketChatIcon, false, new object[]
		{
			iconNumber
		});
	}

	/// <summary>
	/// Handler for the incoming relay packet; it expects the same 1-based icon number that
	/// SendBubble sends.
	/// </summary>
	[ProtocolMethod(eCommand.RelayPacketChatIcon, eMethodSequence.First)]
	public void OnRecvRelayPacketChatIcon(int iconNumber)
	{
		this.ReceiveBubbleAnimator.SetTrigger("SendBubbleEnamy");
		this.BubbleIcon2.sprite = this.icon[iconNumber - 1];
	}
}
