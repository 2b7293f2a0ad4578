using System.Collections.Generic;

/// <summary>
/// Free-form string values kept in the save under string keys.
/// </summary>
public class GenericKeyValueCollection
{
	public Dictionary<string, string> _values = new Dictionary<string, string>();

	/// <summary>
	/// Stores the value under the key, replacing any earlier value.
	/// </summary>
	public void Set(string key, string value)
	{
		if (_values == null)
		{
			_values = new Dictionary<string, string>();
		}

		_values[key] = value;
	}

	/// <summary>
	/// The number under the key; the default when there is none (or it is no number).
	/// </summary>
	public double GetDoubleOrDefault(string key, double defaultValue)
	{
		string text;
		double value;
		if (_values != null && _values.TryGetValue(key, out text) &&
		    double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return defaultValue;
	}

	/// <summary>
	/// Stores the number under the key, as text that reads back the same.
	/// </summary>
	public void SafeSet(string key, double value)
	{
		Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
	}
}
