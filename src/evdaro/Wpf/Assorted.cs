#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Markup;
using System.Globalization;
using System.Windows.Controls;
using evdaro.Assorted;
using System.Windows.Threading;

namespace evdaro.Wpf
{
	/// <summary>
	/// Help methods
	/// </summary>
	public static class Assorted
	{
        
        /// <summary>
        /// Finds the next element of the specified type among the siblings
        /// that have the same parent.
        /// </summary>
        /// <typeparam name="T">The type of the sibling.</typeparam>
        /// <param name="obj">The dependency object.</param>
        /// <returns>The sibling.</returns>
        public static T FindNext<T>(DependencyObject obj) where T : DependencyObject
        {

            // Only siblings after obj in child order are candidates; an element with no visual
            // parent yields null.
            var parent = VisualTreeHelper.GetParent(obj);

            if (parent != null)
            {
                var identical = false;

                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);
                    // The type test comes before the identity test, so obj itself is never
                    // returned even when it is a T.
                    if (identical && child is T)
                    {
                        return (T)child;
                    }

                    if (child == obj)
                    {
                        identical = true;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the previous sibling of the specified type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static T FindPrevious<T>(DependencyObject obj) where T : DependencyObject
        {

            var parent = VisualTreeHelper.GetParent(obj);

            if (parent != null)
            {
                // Holds the nearest T seen so far, so the closest preceding sibling wins; null if
                // none precedes obj.
                T prevChild = null;

                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);
                    if (child == obj)
                    {
                        return (prevChild == child) ? null : prevChild;
                    }

                    if (child is T)
                    {
                        prevChild = (T)child;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the first visual parent that has a specified data context.
        /// </summary>
        /// <typeparam name="T">The type of context.</typeparam>
        /// <param name="obj">The dependency object.</param>
        /// <returns>The parent container.</returns>
        public static T FindVisualParentWithDataContext<T>(FrameworkElement obj) where T : class
        {
            // The walk stops at the first parent that is not a FrameworkElement, even if a
            // matching ancestor lies above it.
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            if (parent is FrameworkElement)
            {
                var frameworkElement = parent as FrameworkElement;

                // DataContext is inherited, so the first match is often the nearest parent rather
                // than the element that set the context.
                if (frameworkElement != null && frameworkElement.DataContext is T)
                {
                    return frameworkElement.DataContext as T;
                }

                return FindVisualParentWithDataContext<T>(frameworkElement);
            }

            return null;
        }

        /// <summary>
        /// Finds the visual parent.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static T FindVisualParent2<T>(FrameworkElement obj) where T : DependencyObject
        {
            // Walks the visual tree; obj itself is never tested against T.
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            if (parent is FrameworkElement)
            {
                var frameworkElement = parent as FrameworkElement;

                if (frameworkElement is T)
                {
                    return frameworkElement as T;
                }

                return FindVisualParent2<T>(frameworkElement);
            }

            return null;
        }

		public static void FixRegionalSettings() 
		{
			// Without this, elements format bindings with the default en-US language. Call once at
			// startup, because overriding metadata again for the same type throws.
			FrameworkElement.LanguageProperty.OverrideMetadata(
				typeof(FrameworkElement),
				new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
		}

        /// <summary>
        /// Finds the first visual parent.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static T FindVisualParent<T>(FrameworkElement obj) where T : DependencyObject
        {
            // This walks the logical Parent, not the visual tree, so inside a template, where
            // Parent is null, it returns null.
            DependencyObject parent = obj.Parent;
            if (parent is FrameworkElement)
            {
                var frameworkElement = parent as FrameworkElement;

                if (frameworkElement is T)
                {
                    return frameworkElement as T;
                }

                return FindVisualParent<T>(frameworkElement);
            }

            return null;
        }

        /// <summary>
        /// Finds the first visual parent.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static T FindVisualParent<T>(ContainerVisual obj) where T : DependencyObject
        {
            // ContainerVisual.Parent is the visual parent; after the first FrameworkElement the
            // search continues through logical parents.
            DependencyObject parent = obj.Parent;
            if (parent is FrameworkElement)
            {
                var frameworkElement = parent as FrameworkElement;

                if (frameworkElement is T)
                {
                    return frameworkElement as T;
                }

                return FindVisualParent<T>(frameworkElement);
            }

            return null;
        }

        public static object GetDataContextFromCursorOverListBoxItem(ItemsControl source, Point point)
        {
            // The point must be relative to source; a hit on nothing returns null.
            var targetObject = (source != null ? source.InputHitTest(point) : null) as UIElement;

            if (targetObject == null) return null;

            var controlItem = DependencyProperty.UnsetValue;
            while (controlItem == DependencyProperty.UnsetValue)
            {
                controlItem = source.ItemContainerGenerator.ItemFromContainer(targetObject);
                // ItemFromContainer gives UnsetValue for anything that is not an item container,
                // so the loop climbs from the hit element until it reaches one.
                if (controlItem == DependencyProperty.UnsetValue)
                    targetObject = VisualTreeHelper.GetParent(targetObject) as UIElement;
                // Reaching the ItemsControl itself means the hit was outside every item, such as
                // empty space or a scroll bar.
                if (targetObject == source)
                    return null;
            }

            if (controlItem != DependencyProperty.UnsetValue)
                return controlItem;
            else return null;
        }

        /// <summary>
        /// Finds all visual descendants of a given type.
        /// </summary>
        /// <param name="obj">The element whose visual tree is searched.</param>
        /// <typeparam name="T">The type of the queried items.</typeparam>
        /// <returns>The descendants that match the submitted type parameter.</returns>
        public static IEnumerable<T> FindVisualChildren<T>(FrameworkElement obj) where T : DependencyObject
        {
            // Depth-first and lazy: the tree is read as the caller enumerates. The search descends
            // only through FrameworkElement children, so descendants under other visuals are
            // skipped.
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                {
                    yield return (T)child;
                }

                if (child is FrameworkElement)
                {
                    foreach (var childOfChild in FindVisualChildren<T>(child as FrameworkElement))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        
        /// <summary>
        /// Converts a string to a color.
        /// </summary>
        /// <param name="color">The color string.</param>
        /// <returns>The color.</returns>
        public static Color GetColorFromString(string color)
        {
            // Any failure, including a null result that cannot unbox to Color, becomes
            // Transparent, so a bad string looks the same as an explicit transparent color.
            try
            {
                return (Color)ColorConverter.ConvertFromString(color);
            }
            catch (Exception)
            {
                return Colors.Transparent;
            }
        }

        public static Color ToColor(this string color)
        {
            try
            {
                if (color.IsNullOrEmpty()) return Colors.Transparent;
                return (Color)ColorConverter.ConvertFromString(color);
            }
            catch (Exception)
            {
                return Colors.Transparent;
            }
        }

        /// <summary>
        /// Saves the specified image as a jpg file.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="filename">The filename.</param>
        public static void Save(BitmapSource image, string filename)
		{
			var encoder = new JpegBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(image));

			// FileMode.Create overwrites an existing file.
			using (var stream = new FileStream(filename, FileMode.Create))
				encoder.Save(stream);
		}

		/// <summary>
		/// Saves the specified image.
		/// </summary>
		/// <param name="image">The image.</param>
		/// <param name="stream">The stream.</param>
		public static void Save(BitmapSource image, Stream stream)
		{
			var encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(image));
			// The stream is neither rewound nor closed; the caller owns it.
			encoder.Save(stream);
		}

		/// <summary>
		/// Saves the specified control as a png file.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <param name="filename">The filename.</param>
		public static void Save(this FrameworkElement control, string filename)
		{
			Rect bounds = VisualTreeHelper.GetDescendantBounds(control);

			var visual = new DrawingVisual();

			using (DrawingContext context = visual.RenderOpen())
			{
				var brush = new VisualBrush(control);
				// Painting through a VisualBrush at the origin keeps the control's own offset out
				// of the image.
				context.DrawRectangle(brush, null, new Rect(bounds.Size));
			}

			// The pixel size is the truncated layout size at 96 DPI, one pixel per unit: 120.7 ×
			// 40.2 gives 120 × 40. Content outside that is clipped, and a control not yet laid out
			// has zero size, which RenderTargetBitmap rejects.
			var width = (int)control.ActualWidth;
			var height = (int)control.ActualHeight;

			var bitmapSource = new RenderTargetBitmap(
				width, height, 96, 96, PixelFormats.Pbgra32);

			bitmapSource.Render(visual);

			var encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(bitmapSource));

			using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
				encoder.Save(stream);
		}

		public static void RenderAndSave(this FrameworkElement control, string filename, Size renderSize)
		{
			var bitmapSource = new RenderTargetBitmap(
				(int)renderSize.Width, (int)renderSize.Height, 96, 96, PixelFormats.Pbgra32);

			// Measure must precede Arrange so an element outside a shown tree has a layout to
			// render. The control stays arranged at renderSize afterwards.
			control.Measure(renderSize);
			control.Arrange(new Rect(renderSize));
			bitmapSource.Render(control);

			var encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(bitmapSource));

			using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
				encoder.Save(stream);

		}
	}

}
