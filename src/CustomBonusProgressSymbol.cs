/// <summary>
/// A board cell that fills the bonus meter, and how: bonus credits (a credit symbol in a win) or
/// bonus points (a points symbol anywhere).
/// </summary>
public class CustomBonusProgressSymbol
{
	public SymbolPosition _position;
	public CustomBonusProgressSymbolType _type;
}
