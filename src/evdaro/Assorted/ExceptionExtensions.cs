using System;

namespace evdaro.Assorted
{
	public static class ExceptionExtensions
	{
		public static string ToCombinedString(this System.Exception ex, string paddingLeft = "", bool includeStackTrace = false, int stackTraceCountCharacters = int.MaxValue)
		{
			if (ex == null)
				return "No Exception.";

			string retVal = ex.Message + " [Exception Type: " + ex.GetType().Name + "]";
			if (ex.InnerException != null)
				retVal += System.Environment.NewLine + paddingLeft + ToCombinedString(ex.InnerException, paddingLeft + "   ", includeStackTrace: false, stackTraceCountCharacters: int.MaxValue);

			if (includeStackTrace)
				retVal += System.Environment.NewLine + System.Environment.NewLine + (stackTraceCountCharacters == int.MaxValue ? ex.StackTrace : ex.StackTrace?.Substring(0, Math.Min(ex.StackTrace.Length, stackTraceCountCharacters)));

			return retVal;
		}

		public static string ToFullExceptionString(this System.Exception ex)
		{
			if (ex == null)
				return "Empty Exception.";

			string retVal = ex.Message + " [Exception Type: " + ex.GetType().Name + "]" + System.Environment.NewLine;

			retVal += ex.StackTrace;

			retVal += System.Environment.NewLine;

			// recursive call:
			if (ex.InnerException != null)
				retVal += ToFullExceptionString(ex.InnerException);

			return retVal;
		}
	}
}
