using UnityEngine;


/**
 * This class is now a bit of a bastard if creating a replacement computational consuming
 * and one computing a price reduction based on the adjusted values. So I've add a secondary constructor
 * that does the computation and leave this class how it originally was. Lame perhaps, but whatareyouedoing?
 */
public class IAPReplacementData {
	public string skuToReplace;
	public string originalPrice;
	public string newSku;
	public string newPrice;
	public string percentDiscount;
	public float percentCoinIncrease;
	public float percentVipPointIncrease;

	/// <summary>
	/// Prices and the discount are kept as display strings; percentCoinIncrease stays 0 here.
	/// </summary>
	public IAPReplacementData( string SkuToReplace, string OriginalPrice, string NewSku, string NewPrice, string PercentDiscount, float PercentVipPointIncrease = 1f ) {
		skuToReplace = SkuToReplace;
		originalPrice = OriginalPrice;
		newSku = NewSku;
		newPrice = NewPrice;
		percentDiscount = PercentDiscount;
		percentVipPointIncrease = PercentVipPointIncrease;
	}

	/// <summary>
	/// The price fields stay null with this constructor.
	/// </summary>
	public IAPReplacementData( string SkuToReplace, float PercentCoinIncrease, float PercentVipPointIncrease = 1f ) {
		skuToReplace = SkuToReplace;
		percentCoinIncrease = PercentCoinIncrease;
		percentVipPointIncrease = PercentVipPointIncrease;
	}
}
