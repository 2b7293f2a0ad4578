/*
 * Counts down to a promo's end in its TextMeshPro label every frame, showing seconds, minutes,
 * total hours or all three. Start fixes the end time: the event end date when the promo has an
 * event timer action or _eventTime is ticked, otherwise the promo's show end time.
 */
using System;
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class PromoTimerText : MonoBehaviour
{
    public enum TimeType { Seconds = 0, Minutes, Hours, All }
    
    public TimeType TypeOfTime;
    public bool _eventTime;

    TextMeshProUGUI _text;
    string _originalText;
    PromoV2 _promo;

    DateTime _endTime;
    public string _replaceText = string.Empty;

    void Start()
    {
        _promo = UITools.FindInParents<PromoV2>(transform);
        _text = GetComponent<TextMeshProUGUI>();
        _originalText = _text.text;

        if (_promo._info.HasActionType(PromoAction.ActionType.EventTimer))
        {
            // The action can turn the inspector flag on but never clears it.
            _eventTime = true;
        }
        
        _endTime = _eventTime ? _promo._info._endDateUTC : _promo._info.GetShowEndTime();
    }

    void Update()
    {
        UpdateLabel();
    }

    void UpdateLabel()
    {
        if (_promo == null)
        {
            SetText(new TimeSpan(0));
        }
        else
        {
            SetText(_endTime.Subtract(DateTime.UtcNow));
        }
    }

    void SetText(TimeSpan timeLeft)
    {
        if (timeLeft.TotalMilliseconds < 0)
        {
            timeLeft = TimeSpan.Zero;
        }

        // Stays in place only for an enum value outside the four cases.
        string addText = "99";

        switch (TypeOfTime)
        {
            case TimeType.Seconds:
                addText = timeLeft.Seconds.ToString("00");
                break;
            case TimeType.Minutes:
                addText = timeLeft.Minutes.ToString("00");
                break;
            case TimeType.Hours:
                addText = Math.Floor(timeLeft.TotalHours).ToString("00");
                break;
            case TimeType.All:
                addText = string.Format("{0:00}:{1:00}:{2:00}", Math.Floor(timeLeft.TotalHours), timeLeft.Minutes, timeLeft.Seconds);
                break;
        }

        if ( _text != null )
        {
            // With _replaceText set, that marker in the label's original text is replaced, e.g.
            // "Ends in {T}" with marker "{T}" becomes "Ends in 05". Otherwise the whole label is
            // the time.
            _text.text = string.IsNullOrEmpty(_replaceText) ? addText : _originalText.Replace(_replaceText, addText);
        }
    }
}
