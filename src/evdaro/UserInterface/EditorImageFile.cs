/*
 * Property grid editor for file names whose open dialog offers common image formats first, with an
 * all-files filter as the second choice.
 */
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace evdaro.UserInterface
{
	public class ImageFileNameEditor : FileNameEditor
	{
		protected override void InitializeDialog(System.Windows.Forms.OpenFileDialog openFileDialog)
		{
			base.InitializeDialog (openFileDialog);
			openFileDialog.Filter = "Images (*.jpg, *.bmp, *.gif, *jfif, *.png)|*.jpg;*.bmp;*.gif;*.jfif;*.png|All files (*.*)|*.*";
		}
	}
}
