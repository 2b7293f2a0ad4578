using System;

/// <summary>
/// The server's promo answer (promos.json), got with a save by RemoteSaves and handed to
/// Brain.RunSetPromoWaitForBilling.
/// </summary>
[Serializable]
public class PromoResponse
{
    public PromoInfo[] promos;
}
