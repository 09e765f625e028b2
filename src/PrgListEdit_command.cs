using System.ComponentModel;

namespace plcsim
{
    /// <summary>
    /// the base class of program-list commands
    /// </summary>
    public abstract class PrgListEdit_command : INotifyPropertyChanged
    {
        /// <summary>
        /// the switch state of this button
        /// </summary>
        bool press;
        /// <summary>
        /// the owner of this command
        /// </summary>
        protected PrgListEdit owner;
        /// <summary>
        /// the property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// main method
        /// </summary>
        public abstract void Click();
        /// <summary>
        /// If the command can't be done for some reason, this property will be false.
        /// </summary>
        bool enable = true;
        public PrgListEdit_command(PrgListEdit Owner)
        {
            owner = Owner;
        }
        /// <summary>
        /// If the command can't be done for some reason, this property will be false.
        /// </summary>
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
        /// <summary>
        /// the switch state of this button
        /// </summary>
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
        public PrgListEdit Owner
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
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
