using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace evdaro.Assorted
{
	public static class SimulateMouseKeyboard
	{
		public enum ClickTypes
		{
			Left,
			Right,
			Double
		}

		[DllImport("user32.dll", CharSet= CharSet.Auto, CallingConvention= CallingConvention.StdCall)]
		private static extern void mouse_event(int dwFlags,int dx,int dy,int cButtons,int dwExtraInfo); 
		//Mouse actions
		private const int MOUSEEVENTF_LEFTDOWN = 0x0002;
		private const int MOUSEEVENTF_LEFTUP = 0x0004;
		private const int MOUSEEVENTF_RIGHTDOWN = 0x0008;
		private const int MOUSEEVENTF_RIGHTUP = 0x0010;
		private const int MOUSEEVENTF_MIDDLEDOWN = 0x0020;
		private const int MOUSEEVENTF_MIDDLEUP = 0x0040;
		private const int MOUSEEVENTF_XDOWN = 0x0080;
		private const int MOUSEEVENTF_XUP = 0x0100;
		private const int MOUSEEVENTF_WHEEL = 0x0800;
		private const int MOUSEEVENTF_VIRTUALDESK = 0x4000;
		private const int MOUSEEVENTF_MOVE = 0x0001;
		private const int MOUSEEVENTF_ABSOLUTE = 0x8000;

		[DllImport("user32")]
		private static extern int SetCursorPos(
			int x, // x-coordinate
			int y  // y-coordinate
			);


		public static void MoveCursorTo(int x, int y)
		{
			SetCursorPos(x, y); //Put the cursor in a specific location
		}

		public static void Click(ClickTypes clickType)
		{
			Click(clickType, System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
		}

		public static void Click(ClickTypes clickType, int x, int y)
		{
			SetCursorPos(x, y);
			switch (clickType)
			{
				case ClickTypes.Left:
					mouse_event(MOUSEEVENTF_LEFTDOWN, x, y,0,0);
					mouse_event(MOUSEEVENTF_LEFTUP, x, y, 0, 0);
				break;
				case ClickTypes.Right:
					mouse_event(MOUSEEVENTF_RIGHTDOWN, x, y, 0, 0);
					mouse_event(MOUSEEVENTF_RIGHTUP, x, y, 0, 0);
				break;
				case ClickTypes.Double:
					mouse_event(MOUSEEVENTF_LEFTDOWN, x, y,0,0);
					mouse_event(MOUSEEVENTF_LEFTUP, x, y, 0, 0);
					Thread.Sleep(100);
					mouse_event(MOUSEEVENTF_LEFTDOWN, x, y, 0, 0);
					mouse_event(MOUSEEVENTF_LEFTUP, x, y, 0, 0);
					break;
				default:
					throw new NotSupportedException();
			}
		}

	}
}
