using System;
using System.Collections.Generic;

namespace evdaro.Assorted
{
	/// <summary>
	///			Für TimeMeasurement, um mehrere Zeitmessungen parallel durchzuführen
	/// </summary>
	public static class Stopwatch
	{
		static object threadSaveLock = new object();

		static Dictionary<string, System.Diagnostics.Stopwatch> stopWatches =
			new Dictionary<string, System.Diagnostics.Stopwatch>();

		public static void Start(string id = "")
		{
			System.Diagnostics.Stopwatch newStopwatch = System.Diagnostics.Stopwatch.StartNew();
			lock (threadSaveLock)
			{
				stopWatches[id] = newStopwatch;
			}
		}

		public static double Elapsed(string id = "")
		{
			System.Diagnostics.Stopwatch stopWatch = null;
			lock(threadSaveLock)
			{
				if (!stopWatches.TryGetValue(id, out stopWatch))
				{
					return 0;
				}
			}
			if (stopWatch == null)
			{
				return -1;
			}
			TimeSpan sw = stopWatch.Elapsed;
			return sw.TotalMilliseconds;
		}

		/// <summary>
		/// Finish a Stopwatch
		/// </summary>
		/// <returns>Elapsed milliseconds, 0 if the stopwatch was not found</returns>
		public static double Finish(string id = "")
		{
			System.Diagnostics.Stopwatch stopWatch = null;
			lock (threadSaveLock)
			{
				
				if (stopWatches.ContainsKey(id))
				{
					stopWatch = stopWatches[id];
					stopWatches.Remove(id);
				}
				else
				{
					return 0;
				}
			}
			if (stopWatch == null)
			{
				return -1;
			}
			TimeSpan ts = stopWatch.Elapsed;
			return ts.TotalMilliseconds;
		}

		public static string GetElapsedTime(string text="%1", string id = "")
		{
			System.Diagnostics.Stopwatch stopWatch = null;
			lock (threadSaveLock)
			{
				if (!stopWatches.ContainsKey(id))
				{
					return "";
				}
				stopWatch = stopWatches[id];
			}
			if (stopWatch == null)
			{
				return "n/a";
			}
			TimeSpan ts = stopWatch.Elapsed;
			return text.Replace(@"%1", Math.Truncate(ts.TotalSeconds).ToString(@"0") 
				+ "." + ts.Milliseconds.ToString(@"000") + "sec");
		}

		public static string GetFinishTime(string text = "%1", string id = "")
		{
			System.Diagnostics.Stopwatch stopWatch = null;
			lock (threadSaveLock)
			{

				if (stopWatches.ContainsKey(id))
				{
					stopWatch = stopWatches[id];
					stopWatches.Remove(id);
				}
				else
				{
					return "";
				}
			}
			if (stopWatch == null)
			{
				return "n/e";
			}
			TimeSpan ts = stopWatch.Elapsed;
			return text.Replace(@"%1", Math.Truncate(ts.TotalSeconds).ToString(@"0")
				+ "." + ts.Milliseconds.ToString(@"000") + "sec");
		}


	}
}
