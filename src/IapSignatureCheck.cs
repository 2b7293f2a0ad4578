using System;
using Prime31;

/// <summary>
/// Wraps one Google Play purchase for server-side receipt checking, holding the JSON and signature,
/// the tracking event and the result callbacks.
/// </summary>
public class IapSignatureCheck {

	#region Constructors
	public IapSignatureCheck( TrackingEvent tracking ) {
		_tracking = tracking;
	}

	public IapSignatureCheck( GooglePurchase purchase, TrackingEvent tracking ) {
		_purchase = purchase;
		_tracking = tracking;
	}
	#endregion // Constructors

	#region Properties
	public string json { 
		get { return _json; }
	}

	public string signature { 
		get { return _signature; }
	}

	public string sku { 
		get { return _purchase == null ? string.Empty : _purchase.productId; }
	}

	public string token { 
		get { return _purchase == null ? string.Empty : _purchase.purchaseToken; }
	}

	public string orderId {
		get { 
			if ( _purchase == null) {
				return string.Empty;
			}
			// A real order id always wins and clears the sandbox flag, even when a made-up id was
			// cached earlier.
			if( _purchase.orderId.IsNotEmpty() ) {
				// we've got a non-empty orderId so we're not is sandbox mode anymore
				_isSandbox = false; 
				if( _tracking != null) {
					_tracking.dev = _isSandbox;
				}
				return _purchase.orderId;
			}
			// The made-up id is cached so later reads return the same value even if numPurchases
			// changes in between.
			if( _orderId != null ) {
				// we have an orderId that we made up while in sandbox mode so use it again (this is for saving binaries)
				return _orderId;
			}

			// we're in sandbox mode and need to make up an order id (cause they don't give us one in sandbox)
			_orderId = string.Format( "{0}-{1}", "test", DataPersister.instance._data.numPurchases);
			_isSandbox = true; 
			if( _tracking != null ) {
				_tracking.dev = _isSandbox;
			}
			return _orderId;
		}
	}

	public TrackingEvent tracking {
		get {
			// so that we communicate non-sandbox users differently to DNA (this is meant to overwrite the admin flag in the tracking event)
			_tracking.dev = _isSandbox || DataPersister._isAdmin; 
			return _tracking;
		}
	}
	#endregion // Propertioes

	#region Methods
	public void AddSignature( string json, string signature ) {
		_json = json;
		_signature = signature;
	}

	public void AddGooglePurchase( GooglePurchase purchase ) {
		_purchase = purchase;
	}

	public bool Verify( Action<IapSignatureCheck> successCb, Action<string, int> failCb ) {
		_successCb = successCb;
		_failCb = failCb;

		if( _tracking != null ) {
			// Reading orderId here also sets the sandbox flag before the request goes out.
			_tracking.txt_val = orderId; // for EVENT_REVIEW_BookPack.txt_val
		}

		return Verify();
	}

	public override string ToString() {
		return string.Format( "sig({0}) sku({1}) json({2}) tracking({3}) orderId({4}) isSandbox({5})",
			_signature == null ? "null" : "set", sku, _json == null ? "null" : "set", _tracking == null ? "null" : "set", orderId, _isSandbox );
	}

	public bool Verify() {
		// Returns false and sends nothing when the JSON, signature or purchase is missing; the
		// callbacks are then never called.
		if( string.IsNullOrEmpty( _json ) || string.IsNullOrEmpty( _signature ) || _purchase == null ) {
			return false;
		}
		// let the server do its thing
		RemoteSaves.instance.VerifyReceipt( this );
		return true;
	}

	public void Success() {
		if( _successCb != null ) {
			_successCb( this );
		}
	}

	public void Error( string msg ) {
		if( _failCb != null ) {
			// The failure code is always 0 from this path.
			_failCb( msg, 0 );
		}
	}
	#endregion // Methods

	private GooglePurchase _purchase;
	private string _json;
	private string _signature;
	private Action<IapSignatureCheck> _successCb;
	private Action<string, int> _failCb;
	private TrackingEvent _tracking;
	private bool _isSandbox;
	private string _orderId;
}
