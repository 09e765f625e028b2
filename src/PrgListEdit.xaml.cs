/*
 * Shows the simulator's programs in a list control bound to a copy of Sim.Prgs, exposes the
 * selected program and owns a tool window whose commands are refreshed on each selection change.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace plcsim
{
	/// <summary>
	/// The programs of the simulator, in a list apart from Sim.Prgs
	/// </summary>
	public partial class PrgListEdit : editWnd
	{
		public PrgListEdit()
		{
			InitializeComponent();
		}

		public PrgListEdit(PLCsim Sim)
			: base(Sim)
		{
			InitializeComponent();
			list = new ObservableCollection<prg>(Sim.Prgs);
			items.ItemsSource = list;

			toolWnd = new PrgListEditTool(this);
		}

		ObservableCollection<prg> list;
		public ObservableCollection<prg> List
		{
			get { return list; }
		}

		public prg Selected
		{
			get { return items.SelectedItem as prg; }
		}

		public override toolWnd ToolWnd
		{
			get { return toolWnd; }
		}

		PrgListEditTool toolWnd;

		/// <summary>
		/// Lets every command recheck its state against the new selection.
		/// </summary>
		private void SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			toolWnd.updateTools();
		}
	}
}
