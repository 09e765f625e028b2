/*
 * Base for editor views, giving each one its simulator, an optional tool panel (null unless
 * overridden) and a view menu collection. print shows the print dialog and, when the user
 * confirms, prints this control through an XYpaginator with an optional header line holding
 * OriginalCreatorName.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace plcsim
{
	public class editWnd : UserControl, INotifyPropertyChanged
	{

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		PLCsim sim;
		protected ObservableCollection<MenuItem> viewMenu = new ObservableCollection<MenuItem>();

		public editWnd()
		{
		}

		public editWnd(PLCsim Sim)
		{
			sim = Sim;
		}

		public PLCsim Sim
		{
			get { return sim; }
		}

		public virtual toolWnd ToolWnd
		{
			get { return null; }
		}

		public ObservableCollection<MenuItem> ViewMenu
		{
			get { return viewMenu; }
		}

		public virtual void print()
		{
			PrintDialog dlg = new PrintDialog();
			if (dlg.ShowDialog().Value)
			{
				// The editor is detached and IsPrinting is set while printing, and the finally
				// block restores both even if printing throws.
				Sim.Editor = null;
				Sim.IsPrinting = true;

				TextBlock t = null;
				// A header is added only when a creator name exists; otherwise the paginator gets
				// null.
				if (sim.OriginalCreatorName != "")
				{
					t = new TextBlock();
					t.Text = sim.OriginalCreatorName;
					t.TextAlignment = TextAlignment.Right;
					t.Height = 30;
					t.Foreground = Brushes.Black;
				}

				var dp = new XYpaginator(
				   this,
				   t, null,
				   new System.Windows.Size(dlg.PrintableAreaWidth, dlg.PrintableAreaHeight));

				try
				{
					// The paginator is disposed as soon as PrintDocument returns.
					using(dp)
						dlg.PrintDocument(dp, Sim.Lng.GetString("PrintTitle"));
				}
				finally
				{
					Sim.IsPrinting = false;
					Sim.Editor = this;
				}
			}
		}
	}
}
