using System;
using System.Globalization;
using System.Windows.Data;

namespace plcsim
{
	/// <summary>
	/// Turns the LngInfo a binding reads into the text of the key given as converter parameter.
	/// </summary>
	public class LngConv : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			LngInfo lng = value as LngInfo;
			return lng == null ? null : lng.GetString((string)parameter);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// A binding on the simulator's path, so the text follows the "Lng" change that the
		/// Cultures setter raises.
		/// </summary>
		public static Binding GetBinding(PLCsim Sim, string path, string key)
		{
			Binding b = new Binding(path);
			b.Source = Sim;
			b.Converter = new LngConv();
			b.ConverterParameter = key;
			return b;
		}
	}
}
