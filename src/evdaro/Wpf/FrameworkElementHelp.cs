using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using evdaro.Assorted;

namespace evdaro.Wpf
{
	/// <summary>	
	/// Implements help infrastructure as an attached property for all FrameworkElements.
	/// </summary>
	public static class Help
	{

		public static string Filename { get; set; }

		// Attached Property for a help file name.
		public static readonly DependencyProperty FilenameProperty =
			DependencyProperty.RegisterAttached("Filename", typeof(string), typeof(Help));

		// Attached topic Property that enables help for the element.
		public static readonly DependencyProperty KeywordProperty =
			DependencyProperty.RegisterAttached("Keyword", typeof(string), typeof(Help),
			                                    new FrameworkPropertyMetadata((string) null, FrameworkPropertyMetadataOptions.Inherits));

		// Register a class command handler that will catch help requests on any framework element.
		static Help()
		{
			// The class binding exists only after the static constructor runs, so Help must be
			// touched, for example by setting Filename, before the Help command works.
			CommandManager.RegisterClassCommandBinding(typeof (FrameworkElement),
			                                           new CommandBinding(ApplicationCommands.Help,
			                                                              OnExecuted,
			                                                              OnCanExecute));
		}

		public static string GetFilename(DependencyObject d)
		{
			return (string) d.GetValue(FilenameProperty);
		}

		public static void SetTopWindowKeyword(WindowBase pane, Window mainWindow)
		{
			// Keyword inherits, so if pane inherits from mainWindow, clearing first keeps the
			// window's old keyword from being read back through pane.
			SetKeyword(mainWindow, null);
			var kw = GetKeyword(pane);
			SetKeyword(mainWindow, kw);

		}

        public static void SetFilename(DependencyObject d, string value)
		{
            d.SetValue(FilenameProperty, value); 
		}

		public static string GetKeyword(DependencyObject d)
		{
			return (string) d.GetValue(KeywordProperty);
		}

		public static void SetKeyword(DependencyObject d, string value)
		{
			d.SetValue(KeywordProperty, value);
		}

		// CanExecuteRoutedEventHandler that only returns true if the source is a control
		// and a help file is set.
		private static void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			var element = sender as FrameworkElement;
			// Until Filename is set, CanExecute stays false and the Help command is disabled on
			// every element.
			if (element != null && !String.IsNullOrEmpty(GetHelpFilename(element)))
			{
				e.CanExecute = true;
			}
		}

		// Executed event handler that opens the help file, at the keyword topic
		// if the source has one.
        private static void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // OriginalSource is the element that raised the command, so its keyword, or one
            // inherited from an ancestor, picks the topic.
            var element = e.OriginalSource as DependencyObject;
            var topic = GetKeyword(element);
            if (!String.IsNullOrEmpty(topic))
            {
                System.Windows.Forms.Help.ShowHelp(null, GetHelpFilename(element), topic);
                return;
            }

            System.Windows.Forms.Help.ShowHelp(null, GetHelpFilename(element));
        }

		private static string GetHelpFilename(DependencyObject element)
		{
            if (element != null)
            {
                // Every non-null element gets the one application-wide Filename.
                return Help.Filename;
            }

		    return null;

		}
	}
}
