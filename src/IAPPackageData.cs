/*
 * Holds the numbers for one store package and derives the coin and VIP point amounts shown and
 * granted. One constructor builds it from a coin amount and sku, looking up price and VIP points
 * through IAPManager; the other starts from a promo combo and adds gems, cards, bonus and tags on
 * top. FinalCoinAmount and GetFinalVIPPointsAmount apply the current VIP multipliers unless
 * noMultiplier is set. Equality compares the pricing and sku fields.
 */
using System;

public class IAPPackageData : IEquatable<IAPPackageData> {
	public int packageType;
	public double finalCreditAmount;
	public double baseCreditAmount;
	public float percentBonus;
	public float percentSaleBonus;
	public float percentDiscount;
	public float dollarPrice;
	public float oldDollarPrice;
	public string sku;
	public string oldSku;
	public string baseSku;
	public float vipPoints;
	public int loyaltyStars = 1;
	public bool hotTag;
	public bool bestValueTag;
	public bool noMultiplier;
	public double gemAmount;
	public string cardDropTable;
	public int numCards;
	[NonSerialized] public PromoInfo _promoInfo;

	/// <summary>
	/// The chained constructor runs first, so the combo values here overwrite its defaults. In the
	/// coin store the strike-through string becomes the base amount, and double.Parse throws if it
	/// is not numeric.
	/// </summary>
	public IAPPackageData( PromoInfo.ComboInfo combo, bool coinStore ) : this( combo._coinAmount, combo._sku, combo._vipPoints ) {
		gemAmount = combo._gemAmount;
		loyaltyStars = combo._stamps;
		percentBonus = combo._bonusPercent;
		cardDropTable = combo._cardDropTable;
		numCards = combo._numCards;
		if( coinStore ) {
			baseCreditAmount = double.Parse( combo._strikeThrough );
		} else {
			baseCreditAmount = combo._coinAmount;
		}
		// when buying gems the percentages go to gems rather than coins
		if( percentBonus == 0 && gemAmount > 0 ) {
			percentBonus = combo._gemBonusPercent;
		}
		if( combo._tag == PromoInfo.Tag.BestValue ) {
			bestValueTag = true;
		}
		if( combo._tag == PromoInfo.Tag.Hot ) {
			hotTag = true;
		}
	}

	public IAPPackageData( double coinAmount, string packageSku, float vipPointsLocal =0 ) {
		packageType = 0;
		baseCreditAmount = coinAmount;
		percentBonus = 0;
		percentSaleBonus = 0;
		percentDiscount = 0;

		finalCreditAmount = coinAmount; 

		dollarPrice = IAPManager.instance.GetUsdPriceForSku( packageSku );

		oldDollarPrice = dollarPrice;
		percentSaleBonus = 0;
		baseSku = packageSku;
		// Concatenating with string.Empty makes sku "" rather than null when no sku is given.
		sku = string.Empty + baseSku;
		oldSku = sku;
		// A positive argument wins; 0 or less falls back to the per-sku lookup.
		vipPoints = vipPointsLocal > 0 ? vipPointsLocal : IAPManager.instance.GetVipPointsForSku( Brain.instance, packageSku );
	}

	public bool _grantedCards {
		get; private set;
	}

	public void GrantCards() {
		// prevent recursion
		if( _grantedCards == true || string.IsNullOrEmpty( cardDropTable ) || numCards <= 0 ) {
			return;
		}

		CardManagerModel.GetRandomCards( numCards, cardDropTable );
		_grantedCards = true;
	}

	public override string ToString() {
		return string.Format( "{0:N0} {1:N0} {2} {3}", baseCreditAmount, finalCreditAmount, sku, vipPoints );
	}

	/**
	 * Things to consider that have negative mathematical impact on the single user
	 * - Any one package has the first purchase increase
	 */

	public double FinalCoinAmount( VipManagerModel model, bool ignoreBasePercent = false ) {
		if ( noMultiplier ) {
			return finalCreditAmount;
		}

		// Amounts are scaled by 1000 and truncated into a ulong, keeping three decimals. Dorbetor
		// case: percentBonus 20, base 1000 and VIP multiplier 0.5 give 1200 * 1000 = 1,200,000,
		// times 1500 = 1.8e9, then divided by 1000 twice = 1800. In the other branch percentBonus
		// acts as a factor: 1.2 with multiplier 0.5 and no sale gives 1000 * 1800 / 1000 = 1800.
		// ignoreBasePercent only affects the Dorbetor branch.
		ulong amount = 0;
		if( GameSettings.instance._isDorbetor ) {
			float bonus = 1 + (percentBonus / 100);
			if( ignoreBasePercent ) {
				bonus = 1;
			}
			ulong packageBonusTemp = (ulong)( bonus * 1000 );
			ulong packageTemp = packageBonusTemp * (ulong)baseCreditAmount;

			float vipPercentBonus = ( 1 + model.GetCurrentCoinPackageMultiplier() ) * 1000; 
			ulong vipBonusTemp = (ulong)( vipPercentBonus );
			amount = packageTemp * vipBonusTemp;
			amount = (ulong)(amount / 1000.0);
		} else {
			// the ignore bool has yet to be tested on between slotsvac types
			float percentMultiplier = ( percentBonus * ( 1 + model.GetCurrentCoinPackageMultiplier() ) ) + ( percentSaleBonus * ( 1 + model.GetCurrentCoinPackageMultiplier() ) );
			percentMultiplier *= 1000;
			amount = (ulong)( baseCreditAmount * percentMultiplier );
		}

		return amount / 1000d;
	}

	public float GetFinalVIPPointsAmount() {
		if ( noMultiplier ) {
			return vipPoints;
		}
		return vipPoints * Brain.instance._vipManagerModel.GetCurrentVipPointMultiplier();
	}

	public double GetRawFinalCoinAmount() { 
		return baseCreditAmount * percentBonus; 
	}

	/// <summary>
	/// With base 1000, percentBonus 1.2 and percentSaleBonus 1.5, raw is 1200 and the result is
	/// 1800 - 1200 = 600.
	/// </summary>
	public double GetValueAddCoinAmount() {
		double rawCoins = GetRawFinalCoinAmount();
		double valueAddCoins = rawCoins * percentSaleBonus;
		return valueAddCoins - rawCoins;
	}

	public double GetVipAddCoinAmount( VipManagerModel model ) {
		double rawCoins = GetRawFinalCoinAmount();
		double newTotal = ( 1 + model.GetCurrentCoinPackageMultiplier() ) * rawCoins;
		return newTotal - rawCoins;
	}

	/// <summary>
	/// Combines fields with XOR; loyaltyStars is compared in Equals but not hashed, which still
	/// keeps equal packages hashing alike.
	/// </summary>
	public override int GetHashCode() {
		return packageType ^ 
			baseCreditAmount.GetHashCode() ^
			percentBonus.GetHashCode() ^
			percentSaleBonus.GetHashCode() ^
			percentDiscount.GetHashCode() ^
			dollarPrice.GetHashCode() ^
			oldDollarPrice.GetHashCode() ^
			(sku == null ? 0 : sku.GetHashCode()) ^
			(oldSku== null ? 0 : oldSku.GetHashCode()) ^
			(baseSku== null ? 0 : baseSku.GetHashCode()) ^
			vipPoints.GetHashCode();
	}

	public override bool Equals(object obj) {
		// Requires the exact same runtime type, so a subclass instance never equals a base
		// instance.
		if (obj == null || GetType() != obj.GetType()) {
			return false;
		}

		IAPPackageData p = (IAPPackageData)obj;
		return Equals(p);
	}

	public bool Equals(IAPPackageData data) {
		if( data == null ) {
			return false;
		}

		return data.packageType == packageType &&
			data.baseCreditAmount == baseCreditAmount &&
			data.percentBonus == percentBonus &&
			data.percentSaleBonus == percentSaleBonus &&
			data.percentDiscount == percentDiscount &&
			data.dollarPrice == dollarPrice &&
			data.oldDollarPrice == oldDollarPrice &&
			string.Equals(data.sku, sku) &&
			string.Equals(data.oldSku, oldSku) &&
			string.Equals(data.baseSku, baseSku) &&
			data.vipPoints == vipPoints &&
			data.loyaltyStars == loyaltyStars;
	}
}
