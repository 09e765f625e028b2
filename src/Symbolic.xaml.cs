using System.Collections.ObjectModel;

namespace plcsim
{
	/// <summary>
	/// The variable table of the globals (Owner null) or of a pou's locals
	/// </summary>
	public partial class Symbolic : editWnd
	{
		public Symbolic()
		{
			InitializeComponent();
		}

		public Symbolic(PLCsim Sim, pou Owner, ObservableCollection<IO> list)
			: base(Sim)
		{
			InitializeComponent();
			grid.ItemsSource = list;
		}
	}
}
