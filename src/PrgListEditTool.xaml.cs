/*
 * Shows the program-list commands as buttons: mouse down arms an enabled command, leaving the
 * button disarms it, and release runs Click only while it is still armed. updateTools passes a
 * refresh to every command.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace plcsim
{
    public partial class PrgListEditTool : toolWnd
    {
        public PrgListEditTool() { InitializeComponent(); }

        public PrgListEditTool(PrgListEdit Owner)
        {
            owner = Owner;
            // Set before InitializeComponent so that bindings created while the markup loads, such
            // as the one to All_buttons, already find this object.
            this.DataContext = this;

            InitializeComponent();

            all_buttons.Add(new PrgListEdit_cmd_movedown(owner));

            // Gives the commands their first state, before any selection change calls this again.
            updateTools();
        }

        private PrgListEdit owner;
        private ObservableCollection<PrgListEdit_command> all_buttons = new ObservableCollection<PrgListEdit_command>();

        public override editWnd Owner
        {
            get { return owner; }
        }

        public override void updateTools()
        {
            foreach (PrgListEdit_command t in all_buttons)
                t.updateTool();
        }

        public ObservableCollection<PrgListEdit_command> All_buttons
        {
            get { return all_buttons; }
        }

        private void Cmd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (((PrgListEdit_command)((FrameworkElement)sender).Tag).Enable)
                    ((PrgListEdit_command)((FrameworkElement)sender).Tag).Press = true;
            }
            catch (Exception ex)
            {
                // Any failure, including a Tag that is not a command, is shown by the simulator
                // instead of leaving the event handler.
                owner.Sim.DisplayException(ex);
            }
        }

        private void Cmd_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                ((PrgListEdit_command)((FrameworkElement)sender).Tag).Press = false;
            }
            catch (Exception ex)
            {
                owner.Sim.DisplayException(ex);
            }
        }

        private void Cmd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a press that began on this button and never left it reaches Click; Press is
                // cleared first, so a failing Click leaves no button armed.
                if (((PrgListEdit_command)((FrameworkElement)sender).Tag).Press)
                {
                    ((PrgListEdit_command)((FrameworkElement)sender).Tag).Press = false;
                    ((PrgListEdit_command)((FrameworkElement)sender).Tag).Click();
                }
            }
            catch (Exception ex)
            {
                owner.Sim.DisplayException(ex);
            }
        }
    }
}
