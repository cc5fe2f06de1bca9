using System;

namespace evdaro.Settings
{
	/// <summary>
	/// Base of settings kept in the program's database (ReportSettingsBase); its users call none of its members.
	/// </summary>
	[Serializable]
	public class DatabaseSettings
	{
	}
}
