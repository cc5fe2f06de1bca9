/*
 * Property grid editor that picks a folder through the standard folder browser, keeping the base
 * dialog setup unchanged.
 */
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace evdaro.UserInterface
{
	/// <summary>
	/// Summary description for PathEditor.
	/// </summary>
	public class PathEditor : FolderNameEditor
	{
		protected override void InitializeDialog(FolderBrowser folderBrowser)
		{
			base.InitializeDialog (folderBrowser);
		}
	}
}
