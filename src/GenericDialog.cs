/*
 * A yes/no dialog window: SetData fills the texts and stores a one-shot Action<bool> callback, and
 * Awake publishes the last awoken dialog through the static instance. When a response is required,
 * the close button is hidden and CanHide blocks hiding until a button click sets _canClose. A
 * dialog closed any other way reports false through OnBeforeHide.
 */
using System;
using UnityEngine;
using FC;

public class GenericDialog : WindowV2
{
	public TextBoxProxy _title1;
	public TextBoxProxy _bodyText;
	public TextBoxProxy _yesButtonText;
	public TextBoxProxy _noButtonText;
	public GameObject _yesButton;
	public GameObject _noButton;
	public GameObject _closeButton;

	public static GenericDialog instance;

	[HideInInspector]
	public bool _canClose;

	public Action<bool> _dialogClosedCb;

	private Vector3 _yesButtonPos;

	public void Awake() {
		instance = this;
		// The authored yes position is saved so a later two-button dialog can restore it after a
		// one-button dialog centred it.
		_yesButtonPos = _yesButton.transform.localPosition;
	}

	public void SetData(string title, string bodyText, Action<bool> callback, string yesButtonText, string noButtonText, bool requireResponse)
	{
		FC.Debug.Log(string.Format("GenericDialog.SetData: title='{0}', body='{1}'", title, bodyText));

		_dialogClosedCb = callback;
		_title1.text = title;
		_bodyText.text = bodyText;
		_yesButtonText.text = yesButtonText;

		// requireResponse makes CanHide return false, so the window can only close through the yes
		// or no buttons.
		_canClose = !requireResponse;
		_closeButton.gameObject.SetActive(_canClose);

		if(string.IsNullOrEmpty(noButtonText))
		{
			_noButton.gameObject.SetActive(false);
			// Move yes button to center.
			Vector3 pos = _yesButton.transform.localPosition;
			pos.x = 0;
			_yesButton.transform.localPosition = pos;
		}
		else
		{
			_noButton.gameObject.SetActive(true);
			_yesButton.transform.localPosition = _yesButtonPos;
			_noButtonText.text = noButtonText;
		}
	}

	protected override bool CanHide()
	{
		return _canClose;
	}

	protected override void OnBeforeHide()
	{
		TryCloseCb(false);
	}

	/// <summary>
	/// _canClose is set before TryHide so CanHide lets the hide go through even for a dialog that
	/// required a response.
	/// </summary>
	public void YesButtonClicked()
	{
		_canClose = true;
		TryCloseCb(true);
		TryHide(false);
	}

	public void NoButtonClicked()
	{
		_canClose = true;
		TryCloseCb(false);
		TryHide(false);
	}

	private void TryCloseCb(bool yes)
	{
		if(_dialogClosedCb != null)
		{
			// Cleared before the call, so a callback that sets a new one keeps it.
			Action<bool> callback = _dialogClosedCb;
			_dialogClosedCb = null;
			callback(yes);
		}
	}
}
