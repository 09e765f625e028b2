namespace plcsim
{
	/// <summary>
	/// The tasks of the simulator, by name
	/// </summary>
	public partial class TaskListEdit : editWnd
	{
		public TaskListEdit()
		{
			InitializeComponent();
		}

		public TaskListEdit(PLCsim Sim)
			: base(Sim)
		{
			InitializeComponent();
			DataContext = Sim;
		}
	}
}
