namespace evdaro.Assorted
{
	/// <summary>
	/// One shared random generator (StringExtensions.Shuffle)
	/// </summary>
	public static class Random
	{
		public static readonly System.Random Rnd = new System.Random();
	}
}
