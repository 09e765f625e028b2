/*
 * Base for model objects that notify bindings of changes and belong to a simulator. Sim is set
 * only by the constructor and stays null with the parameterless one.
 */
using System.ComponentModel;

namespace plcsim
{
	public abstract class PLCsimItem: INotifyPropertyChanged
	{
		public PLCsimItem() { }
		public PLCsimItem(PLCsim Sim)
		{
			sim = Sim;
		}

		PLCsim sim;
		public PLCsim Sim
		{
			get { return sim; }
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		public void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
