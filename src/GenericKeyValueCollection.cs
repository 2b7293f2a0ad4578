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
}
