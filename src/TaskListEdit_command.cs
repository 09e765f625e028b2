using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Resources;

using Path = System.IO.Path;
namespace plcsim
{
    /// <summary>
    /// the base class of command
    /// </summary>
    public abstract class TaskListEdit_command : INotifyPropertyChanged
    {
        /// <summary>
        /// the switch state of this button
        /// </summary>
        bool press;
        /// <summary>
        /// the owner of this command
        /// </summary>
        protected TaskListEdit owner;
        /// <summary>
        /// the property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// main method
        /// </summary>
        public abstract void Click();
        /// <summary>
        /// If the command cann't be done for some reason ,this properity will be false.
        /// </summary>
        bool enable = true;
        public TaskListEdit_command(TaskListEdit Owner)
        {
            owner = Owner;
        }
        /// <summary>
        /// If the command cann't be done for some reason ,this properity will be false.
        /// </summary>
        public bool Enable
        {
            get { return enable; }
            set
            {
                // Setting the same value raises no event, so bound controls refresh only on a real
                // change, and a two-way binding writing the value back stops here.
                if (enable != value)
                {
                    enable = value;
                    OnPropertyChanged("Enable");
                }
            }
        }
        /// <summary>
        /// the switch state of this button
        /// </summary>
        public bool Press
        {
            get { return press; }
            set
            {
                // Same rule as Enable: an unchanged pressed state notifies nothing. The field
                // starts false.
                if (press != value)
                {
                    press = value;
                    OnPropertyChanged("Press");
                }
            }
        }
        public TaskListEdit Owner
        {
            get
            {
                return owner;
            }
        }
        /// <summary>
        /// Does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void updateTool()
        {

        }

        protected void OnPropertyChanged(string propertyName)
        {
            // With no listener attached the event is null, and the change is simply not reported.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
