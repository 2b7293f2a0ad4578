/// <summary>
/// The machine's side bar window (the debug menu among its pages); instance while it is up.
/// </summary>
public class Sidebar : WindowV2
{
	public static Sidebar instance;

	void Awake()
	{
		instance = this;
	}
}
