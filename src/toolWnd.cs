/*
 * Base for tool panels paired with an editor view. Every virtual member defaults to doing nothing
 * or returning null until a subclass overrides it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace plcsim
{
	public class toolWnd : UserControl, INotifyPropertyChanged
	{
		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		public virtual editWnd Owner
		{
			get { return null; }
		}

		/// <summary>
		/// Editors such as HWConfig call this after their selection changes so the panel can
		/// refresh.
		/// </summary>
		public virtual void updateTools()
		{
		}

		public virtual void Tool_KeyDown(object sender, KeyEventArgs e)
		{
		}
	}
}
