namespace evdaro.Settings
{
	using System.ComponentModel;

	/// <summary>
	/// Shows a settings object of type T in a PropertyGrid as an expandable line, its ToString() as the summary.
	/// </summary>
	public class ExpandableConverter<T> : ExpandableObjectConverter
	{
	}
}
