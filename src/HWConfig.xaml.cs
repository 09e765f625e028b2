/*
 * Hosts the hardware configuration editor, whose slot list is bound to the simulator and which
 * owns an HWConfigTool panel. Selecting a slot pushes that slot's module type into the tool
 * panel's list and asks the panel to refresh. HWConfig_command is the base for commands on this
 * editor, with change-notifying Enable and Press flags.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace plcsim
{
	/// <summary>
	/// Interaction logic for HWConfig.xaml
	/// </summary>
	public partial class HWConfig : editWnd
	{
		public HWConfig()
		{
			InitializeComponent();
		}

		public HWConfig(PLCsim Sim)
			: base(Sim)
		{
			InitializeComponent();
			// The slot list and the control both bind to the simulator itself.
			slots.DataContext = DataContext = Sim;

			toolWnd = new HWConfigTool(this);
		}

		public override toolWnd ToolWnd
		{
			get { return toolWnd; }
		}

		HWConfigTool toolWnd;

		private void SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			HWslot slot = (HWslot)slots.SelectedItem;
			// Clears the tool selection both when no slot is selected and when the selected slot
			// has no module.
			toolWnd.list.SelectedItem = slot == null ? null : slot.Module == null ? null : slot.Module.Type;
			toolWnd.updateTools();
		}
	}

	/// <summary>
	/// Subclasses must implement Click. updateTool is an empty hook, and setting Enable or Press
	/// only notifies when the value actually changes.
	/// </summary>
	public abstract class HWConfig_command : INotifyPropertyChanged
	{
		bool enable = true;
		public bool Enable
		{
			get { return enable; }
			set
			{
				if (enable != value)
				{
					enable = value;
					OnPropertyChanged("Enable");
				}
			}
		}

		bool press;
		public bool Press
		{
			get { return press; }
			set
			{
				if (press != value)
				{
					press = value;
					OnPropertyChanged("Press");
				}
			}
		}

		protected HWConfig owner;
		public HWConfig Owner
		{
			get { return owner; }
		}

		public HWConfig_command(HWConfig Owner)
		{
			owner = Owner;
		}

		public abstract void Click();

		public virtual void updateTool()
		{ }

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
