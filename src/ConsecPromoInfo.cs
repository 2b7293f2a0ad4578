/*
 * Tracks one consecutive-days promo by UTC calendar date: a prize index is today's day offset from
 * startDate, and SetTodayClaimed blocks further claims until the next UTC day.
 */
using System;

public class ConsecPromoInfo
{
    public string _promoId;
    public DateTime startDate;
    public DateTime lastClaimedDate;
    public PromoInfo.ComboInfo[] dailyPrizes { get; private set; }

    public ConsecPromoInfo()
    {
    }

    public ConsecPromoInfo(string promoId, PromoInfo.ComboInfo[] comboInfo)
    {
        _promoId = promoId;
        dailyPrizes = comboInfo;
        startDate = DateTime.UtcNow.Date;
        lastClaimedDate = startDate;
    }

    public int GetDailyPrizeIndex()
    {
        DateTime date = DateTime.UtcNow.Date;
        if (date > lastClaimedDate)
        {
            int daysSince = (date - startDate).Days;
            // E.g. with three prizes, offsets 0 to 2 are valid indices and offset 3 or more
            // returns -1, the same cutoff IsOver uses.
            if (daysSince >= dailyPrizes.Length)
            {
                return -1;
            }
            return daysSince;
        }
        return -1;
    }

    public void SetTodayClaimed()
    {
        lastClaimedDate = DateTime.UtcNow.Date;
    }

    public bool IsOver()
    {
        int daysSince = (DateTime.UtcNow.Date - startDate).Days;
        return daysSince >= dailyPrizes.Length;
    }
}
