/*
 * Loads a WPF BitmapImage from an application resource, and throws InvalidOperationException when
 * no resource stream is found.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Talbevia.Infrastructure.Common
{
	public static class IconHelper
	{
		public static BitmapImage LoadBitmapFromResource(string path)
		{
			// The path must be an absolute URI, such as a pack URI, because new Uri(string)
			// rejects relative strings.
			var resource = Application.GetResourceStream(new Uri(path));
			if (resource == null)
			{
				throw new InvalidOperationException("Could not load icon from path: " + path);
			}
			var icon = new BitmapImage();
			// StreamSource can only be assigned between BeginInit and EndInit.
			icon.BeginInit();
			icon.StreamSource = resource.Stream;
			icon.EndInit();
			return icon;
		}
	}
}
