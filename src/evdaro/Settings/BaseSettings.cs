namespace evdaro.Settings
{
	using System;

	/// <summary>
	/// The base of all settings classes (see <see cref="XMLSettings"/>).
	/// </summary>
	[Serializable]
	public class BaseSettings
	{
	}
}
