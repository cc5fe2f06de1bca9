/*
 * Swaps the image of a status indicator between an animated processing GIF and still done, failed
 * and warning pictures, all loaded by relative path, and hides the indicator.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace QuariRex
{
    /// <summary>
    /// Interaction logic for ProcessingIconControl.xaml
    /// </summary>
    public partial class ProcessingIconControl : UserControl
    {
        public ProcessingIconControl()
        {
            InitializeComponent();
        }

        internal void ShowProcessing()
        {
            ImageControl.Source = new BitmapImage(new Uri("Resources/Processing.gif", UriKind.Relative));
            // ShowProcessing is the only method here that sets the control visible, so the result
            // images below replace the source without changing visibility.
            Visibility = Visibility.Visible;
        }

        internal void Hide()
        {
            // Hidden, unlike Collapsed, keeps the control's layout space, so surrounding elements
            // do not shift.
            Visibility = Visibility.Hidden;
        }

        internal void ShowDone()
        {
            ImageControl.Source = new BitmapImage(new Uri("Resources/ProcessingDone.jpg", UriKind.Relative));
        }

        internal void ShowFailed()
        {
            ImageControl.Source = new BitmapImage(new Uri("Resources/ProcessingFailed.jpg", UriKind.Relative));
        }

        internal void ShowWarning()
        {
            ImageControl.Source = new BitmapImage(new Uri("Resources/ProcessingWarning.jpg", UriKind.Relative));
        }
    }
}
