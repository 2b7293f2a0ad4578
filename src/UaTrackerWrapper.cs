using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Wraps the user-acquisition tracker (AppsFlyer): keeps the install's conversion (attribution)
/// data the tracker reports and processes it.
/// </summary>
public class UaTrackerWrapper
{
	public static UaTrackerWrapper _instance = new UaTrackerWrapper();

	private Dictionary<string, string> _conversionData;

	/// <summary>
	/// Takes new conversion data, or with null the data kept from an earlier call, and logs what
	/// there is; with no data at all (the tracker has reported none) there is nothing to do.
	/// </summary>
	public void ProcessConversionData(Dictionary<string, string> conversionData)
	{
		if (conversionData != null)
		{
			_conversionData = conversionData;
		}

		if (_conversionData == null || _conversionData.Count == 0)
		{
			FC.Debug.Log("UaTrackerWrapper.ProcessConversionData: no conversion data");
			return;
		}

		FC.Debug.Log("UaTrackerWrapper.ProcessConversionData: " +
			string.Join(", ", _conversionData.Select(kvp => kvp.Key + "=" + kvp.Value).ToArray()));
	}
}
