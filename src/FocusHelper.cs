using System.Windows;
using System.Windows.Input;

namespace plcsim
{
	/// <summary>
	/// Gives an element keyboard focus, also when it is not loaded yet: then as soon as it is.
	/// </summary>
	public static class FocusHelper
	{
		public static void Focus(UIElement element)
		{
			FrameworkElement fe = element as FrameworkElement;
			if (fe != null && !fe.IsLoaded)
			{
				RoutedEventHandler loaded = null;
				loaded = delegate
				{
					fe.Loaded -= loaded;
					Focus(fe);
				};
				fe.Loaded += loaded;
				return;
			}

			element.Focus();
			Keyboard.Focus(element);
		}
	}
}
