namespace evdaro.Wpf
{
	/// <summary>
	/// Base of the program's windows/panes whose help keyword Help.SetTopWindowKeyword hands to the main window
	/// </summary>
	public class WindowBase : System.Windows.Window
	{
	}
}
