using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's one-button dialog for waiting on server data and for errors, one per state. Made
/// from the prefab at Resources/DownloadingAndErrorDialog when first shown for a state; showing a
/// state again updates its dialog. The button, or a tap on the black background when allowed,
/// closes it and runs the button's callback.
/// </summary>
public class DownloadingAndErrorDialog : MonoBehaviour
{
    public enum DialogState
    {
        NoInternet,
        DownloadingTuningData,
        GenericError,
        Info,
    }

    const string DEFAULT_BUTTON_TEXT = "OK";

    public TextBoxProxy _title;
    public TextBoxProxy _message;
    public TextBoxProxy _buttonText;
    public Button _button;
    public Button _black;

    static readonly List<DownloadingAndErrorDialog> _shown = new List<DownloadingAndErrorDialog>();

    DialogState _state;
    Action _onOneButtonCb;
    bool _closeFromBlack;

    void Awake()
    {
        if (_button != null)
        {
            _button.onClick.AddListener(OnButtonClicked);
        }

        if (_black != null)
        {
            _black.onClick.AddListener(OnBlackClicked);
        }
    }

    void OnDestroy()
    {
        _shown.Remove(this);
    }

    /// <summary>The dialog shown for the state, else null.</summary>
    public static DownloadingAndErrorDialog GetInstance(DialogState dialogState)
    {
        _shown.RemoveAll(d => d == null);
        return _shown.Find(d => d._state == dialogState);
    }

    /// <summary>
    /// Shows the dialog for the state: the custom title or the state's own, and the generic error
    /// text or the state's own message; internalError only goes to the log.
    /// </summary>
    public static void ShowDialog(DialogState dialogState, string internalError, Action onOneButtonCb = null, string oneButtonText = null,
        string genericError = null, string customTitle = null, bool stillShowTopBar = false, bool closeFromBlack = false)
    {
        FC.Debug.Log("DownloadingAndErrorDialog.ShowDialog: " + dialogState + ", " + internalError);

        DownloadingAndErrorDialog dialog = GetInstance(dialogState);
        if (dialog == null)
        {
            string path = GameSettings.instance._footprint.downloadingAndError;
            GameObject prefab = Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                FC.Debug.LogError("DownloadingAndErrorDialog: no prefab at Resources/" + path);
                return;
            }

            GameObject go = Instantiate(prefab);
            DontDestroyOnLoad(go);
            dialog = go.GetComponent<DownloadingAndErrorDialog>();
            dialog._state = dialogState;
            _shown.Add(dialog);
        }

        dialog._onOneButtonCb = onOneButtonCb;
        dialog._closeFromBlack = closeFromBlack;
        dialog._title.text = string.IsNullOrEmpty(customTitle) ? DefaultTitle(dialogState) : customTitle;
        dialog._message.text = string.IsNullOrEmpty(genericError) ? DefaultMessage(dialogState) : genericError;
        dialog._buttonText.text = string.IsNullOrEmpty(oneButtonText) ? DEFAULT_BUTTON_TEXT : oneButtonText;
    }

    static string DefaultTitle(DialogState dialogState)
    {
        switch (dialogState)
        {
            case DialogState.NoInternet:
                return "No Connection";
            case DialogState.DownloadingTuningData:
                return "Downloading Data...";
            case DialogState.GenericError:
                return "Error";
            default:
                return string.Empty;
        }
    }

    static string DefaultMessage(DialogState dialogState)
    {
        switch (dialogState)
        {
            case DialogState.NoInternet:
                return "The game could not reach its server. Please check your internet connection.";
            case DialogState.DownloadingTuningData:
                return "Please wait while the game downloads its data.";
            default:
                return "Something went wrong. Please try again.";
        }
    }

    /// <summary>Closes the dialog now.</summary>
    public void HideImmediately()
    {
        _shown.Remove(this);
        Destroy(gameObject);
    }

    void OnButtonClicked()
    {
        Action cb = _onOneButtonCb;
        _onOneButtonCb = null;
        HideImmediately();

        if (cb != null)
        {
            cb();
        }
    }

    void OnBlackClicked()
    {
        if (_closeFromBlack)
        {
            OnButtonClicked();
        }
    }
}
