/*
 * Keeps the message and shows its sender and, when extra data is present, the club's name and
 * icon. It then rebinds accept and reject, clearing old handlers so a reused row calls each
 * handler once. Both buttons confirm in an alert dialog: confirming hands the message to
 * MessageLogManager, which accepts the invitation or removes it, while cancel only hides the
 * alert.
 */
using data;
using manager;
using UnityEngine;
using util;

/// <summary>
/// One inbox message, an invitation to a club, with its accept and reject buttons.
/// </summary>
public class InboxItem : MonoBehaviour
{
	public UILabel senderLabel;
	public UILabel messageLabel;
	public UISprite clanIcon;
	public UIButton acceptBtn;
	public UIButton rejectBtn;

	private MessageLogData logData;

	public void InitInboxItem (MessageLogData logData)
	{
		this.logData = logData;
		senderLabel.text = logData.senderName;
		if (logData.extra != null) {
			messageLabel.text = logData.extra.clanName;
			clanIcon.spriteName = logData.extra.clanIcon;
		}
		acceptBtn.onClick.Clear ();
		rejectBtn.onClick.Clear ();
		EventDelegate.Add (acceptBtn.onClick, Accept);
		EventDelegate.Add (rejectBtn.onClick, Reject);
	}

	/// <summary>
	/// A member of a club must leave it before accepting.
	/// </summary>
	public void Accept ()
	{
		// Checked before asking, so a player in a club never sees the confirmation.
		if (DataManager.GetInstanse ().userData.clanData != null) {
			Util.ShowToastMassage (StringsConstants.ALREADY_MEMBER, Color.white, Constants.TOAST_TIME);
			return;
		}
		DialogManager.GetInstance ().ShowAlertDialog (null, StringsConstants.SURE_TO_CONFIRM, StringsConstants.ok, StringsConstants.cancel, false,
			() => MessageLogManager.GetInstance ().AcceptInvitation (logData), DialogManager.GetInstance ().HideAlertDialog);
	}

	public void Reject ()
	{
		DialogManager.GetInstance ().ShowAlertDialog (null, StringsConstants.SURE_TO_REJECT, StringsConstants.ok, StringsConstants.cancel, false,
			() => MessageLogManager.GetInstance ().RemoveMessage (logData), DialogManager.GetInstance ().HideAlertDialog);
	}
}
