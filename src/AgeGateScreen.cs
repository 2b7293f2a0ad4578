/*
 * Collects the player's age through digit buttons and an optional gender toggle, checks it, saves
 * it, and locks input for a while after repeated under-18 entries. Digit presses build a string of
 * at most two characters. ParseAge turns that string into 1..99 or -1, and SetOkStatus records
 * whether OK may go ahead; CanHide reads the same flag. OkOnClick either rejects the entry or
 * writes age, gender and the seen flag to DataPersister, uploads a tracking event and hides the
 * window. The lockout end time is kept in the persisted log as canSelectAgeAgainTime and is
 * compared with server time in Awake and in every Update.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Debug = FC.Debug;

public class AgeGateScreen : WindowV2
{
    public static AgeGateScreen instance = null;

    [Serializable]
    public class DigitButton
    {
        public string _digit;
        public Button _button;
    }
#region consts

    public const string AGE_GATE_KEY = "age_gate";
    public const string AGE_GATE_GOOGLE_FEATURE_KEY = "age_gate_googlefeature";
    const int MIN_AGE = 1;
    const int MAX_AGE = 100;

#endregion

#region fields

    [SerializeField] TextBoxProxy _ageText = null;

    [SerializeField] Button _okButton = null;
    [SerializeField] Button _closeButton = null;
    [SerializeField] Button _clearButton = null;

    [SerializeField] Toggle _maleToggle = null;
    [SerializeField] Toggle _femaleToggle = null;

    [Header("Error")]
    [SerializeField] string _errorMessage = null;
    [SerializeField] string _errorMessageUnderage = null;
    [SerializeField] RectTransform _errorPanel = null;
    [SerializeField] TextBoxProxy _errorText = null;

    string _ageString = string.Empty;
    bool _okEnabled = false;
    [SerializeField] List<DigitButton> _digitButtons = new List<DigitButton>();

    bool _googleFeature = false;
    /// <summary>
    /// Counts under-18 rejections on this screen instance; it is never reset, so two rejections
    /// start the lockout.
    /// </summary>
    int _tries = 0;
    bool _lockedOut = false;
    /// <summary>
    /// Set after a rejection so that the next digit starts a fresh entry instead of adding to the
    /// rejected one.
    /// </summary>
    bool _resetNextInput = false;

#endregion

#region lifecycle

    void Awake()
    {
        instance = this;

        TuningData tuningData = TuningDataManager._data;

        _googleFeature = true;
        // When the persisted time reads as unset, MinValue is stored so the server-time
        // comparisons below see the lockout as already over.
        if (!HelperMethods.IsSet(DataPersister.instance._log.canSelectAgeAgainTime))
        {
            DataPersister.instance._log.canSelectAgeAgainTime = System.DateTime.MinValue;
        }
        
        _okButton.onClick.AddListener(OkOnClick);
        _clearButton.onClick.AddListener(ClearOnClick);

        foreach (var digitButton in _digitButtons)
        {
            // Each listener sends its own entry's _digit to DigitOnClick.
            var button = digitButton;
            button._button.onClick.AddListener(() => { DigitOnClick(button._digit); });
        }

        // OK starts disabled, so CanHide keeps the window open until a valid age has been typed.
        SetOkStatus(false);

        if (_googleFeature)
        {
            // A lockout saved in an earlier session still applies when the screen opens again.
            if (ServerTimeManager.instance.GetServerTimeUtcNow(false) < DataPersister.instance._log.canSelectAgeAgainTime)
            {
                _lockedOut = true;
                Debug.Log("AgeGate: you're already locked out until " +
                          DataPersister.instance._log.canSelectAgeAgainTime);
            }
        }
    }

    void Update()
    {
        if (_lockedOut && _googleFeature)
        {
            // Once server time reaches the stored time, digits and OK work again without reopening
            // the screen.
            if (ServerTimeManager.instance.GetServerTimeUtcNow(false) >= DataPersister.instance._log.canSelectAgeAgainTime)
            {
                _lockedOut = false;
            }
        }
    }

    void OnDestroy()
    {
        instance = null;
    }

#endregion

#region methods

    public void Fill(bool showCloseButton)
    {
        if (showCloseButton)
        {
            _closeButton.gameObject.SetActive(true);
        }
        else
        {
            _closeButton.gameObject.SetActive(false);
        }
    }

    void ClearOnClick()
    {
        _ageString = string.Empty;
        SetOkStatus(false);
        TextChanged();
    }

    void OkOnClick()
    {
        if (_lockedOut)
        {
            ShowErrorMessage(_errorMessageUnderage);
            return;
        }

        if (!_okEnabled)
        {
            ShowErrorMessage(_errorMessage);
            return;
        }

        // Reaching this point with OK enabled already implies a valid age, so -1 only disables OK
        // again.
        int age = ParseAge();
        if (age == -1)
        {
            SetOkStatus(false);
            return;
        }

        // The under-18 check only applies while the screen has never been completed. Example:
        // entering 15 sets _tries to 1 and saves 15. Entering 16 next makes _tries 2 and sets the
        // lock four hours past server time.
        if (_googleFeature && age < 18 && !DataPersister.instance._log.seenAgeGateScreen)
        {
            ShowErrorMessage(_errorMessageUnderage);
            _tries++;
            _resetNextInput = true;
            if (_tries >= 2)
            {
                Debug.Log("AgeGate: < 18 years old, locking out for 4 hours");
                _lockedOut = true;
                DataPersister.instance._log.canSelectAgeAgainTime =
                    ServerTimeManager.instance.GetServerTimeUtcNow(false).AddHours(4);
            }
            else
            {
                DataPersister.instance._data.age = age;
                Debug.Log("AgeGate: < 18 years old, try again");
            }

            return;
        }

        string gender = "unknown";
        if (_maleToggle.isOn)
        {
            gender = "male";
        }
        else if (_femaleToggle.isOn)
        {
            gender = "female";
        }

        // After a rejected attempt the saved age stays the one stored at the rejection: entering
        // 15 and then 25 keeps 15, while sub4 below reports 25.
        if (_tries == 0)
        {
            DataPersister.instance._data.age = age;
        }

        DataPersister.instance._data.gender = gender;
        DataPersister.instance._log.seenAgeGateScreen = true;

        SocialNetworkFacebook.OnSetAge();

        // An under-age result still completes the screen, but it stores a time two hours ahead in
        // canSelectAgeAgainTime.
        if (DataPersister.instance._data.IsUnderAge())
        {
            DataPersister.instance._log.canSelectAgeAgainTime = ServerTimeManager.instance.GetServerTimeUtcNow(false).AddHours(2);
        }

        // sub3 carries the stored age and sub4 the age just entered; they differ only in the case
        // above. sub6 is this object's name.
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.ftue, TrackingEventType.lobby)
        {
            sub1 = TrackingEventSub1.age_gate,
            sub3 = DataPersister.instance._data.age.ToString(),
            sub4 = age.ToString(),
            sub5 = gender,
            sub6 = name,
            val = Time.time,
            cnt = 1
        }, true);

        // CanHide returns _okEnabled, which is true on this path, so the hide can proceed.
        TryHide(false);
    }

    void DigitOnClick(string digit)
    {
        if (_lockedOut)
        {
            ShowErrorMessage(_errorMessageUnderage);
            return;
        }

        if (_resetNextInput)
        {
            _resetNextInput = false;
            _ageString = string.Empty;
        }

        // Input is capped at two characters. For example, pressing 1, 0, 5 gives "10", and the
        // third press is ignored.
        if (_ageString.Length >= 2) return;

        _ageString += digit;

        int age = ParseAge();
        // "0" parses to 0, which is below MIN_AGE, so OK stays disabled; "05" parses to 5 and
        // enables it.
        SetOkStatus(age > -1);
        TextChanged();
        HideErrorMessage();
    }

    void TextChanged()
    {
        _ageText.text = _ageString;
    }

    int ParseAge()
    {
        int age;
        // Accepts 1 through 99; MAX_AGE is exclusive.
        if (int.TryParse(_ageString, out age) && age >= MIN_AGE && age < MAX_AGE) return age;
        return -1;
    }

    void SetOkStatus(bool val)
    {
        _okEnabled = val;

        // Only the graphic's color changes, not interactable, so a disabled-looking OK still
        // reaches OkOnClick and shows _errorMessage.
        if (!val)
            _okButton.targetGraphic.color = _okButton.colors.disabledColor;
        else
            _okButton.targetGraphic.color = _okButton.colors.normalColor;
    }

    void ShowErrorMessage(string msg)
    {
        _errorText.text = msg;
        _errorPanel.gameObject.SetActive(true);
    }

    void HideErrorMessage()
    {
        _errorPanel.gameObject.SetActive(false);
    }

    protected override bool CanHide()
    {
        return _okEnabled;
    }
#endregion
}
