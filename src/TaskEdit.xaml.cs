namespace plcsim
{
	/// <summary>
	/// A task's name and the names of its programs
	/// </summary>
	public partial class TaskEdit : editWnd
	{
		public TaskEdit()
		{
			InitializeComponent();
		}

		public TaskEdit(PLCsim Sim, task Task)
			: base(Sim)
		{
			InitializeComponent();
			DataContext = Task;
		}
	}
}
