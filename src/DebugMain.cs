/// <summary>
/// Which debug view is on; none unless a debug build turns one on.
/// </summary>
public class DebugMain
{
	public enum Visible
	{
		None,
		Inspector,
	}

	private static DebugMain instance = new DebugMain();

	public Visible visible = Visible.None;

	public static DebugMain Instance
	{
		get { return instance; }
	}
}
