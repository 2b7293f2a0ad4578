using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// A page of the paytable window, for one layout: the machine's paytable (its pays filled in from
/// the machine's paytable when it shows) or a tournament's rules (art only).
/// </summary>
public class PaytablePage : MonoBehaviour
{
	public enum Layout
	{
		Paytable,
		Tournament,
		Tournament_Progressive
	}

	public Layout _layout;

	/// <summary>
	/// A paytable page's rows: per symbol, what each count of it pays (times the line bet).
	/// </summary>
	public TextBoxProxy _paysText;

	void OnEnable()
	{
		if (_layout != Layout.Paytable || _paysText == null)
		{
			return;
		}

		SymbolCollectionManagerModel symbols = SlotMachine.instance._model._symbolCollectionManagerModel;
		StringBuilder rows = new StringBuilder();
		foreach (var symbol in Brain.instance._slotMachineSpinResolverModel._paytable)
		{
			string pays = string.Join("  ", symbol.Value.Select((pay, i) => pay > 0d ? (i + 1) + " x " + pay.ToString("N0") : null).Where(p => p != null));
			if (pays.Length > 0)
			{
				rows.Append(symbols.GetNameForSymbolId(symbol.Key)).Append(": ").AppendLine(pays);
			}
		}
		_paysText.text = rows.ToString().TrimEnd();
	}
}
