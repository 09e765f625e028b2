// Stand-in for a plugin: the editor of a Blink program.
using System;
using System.Windows;

namespace plcsim.StandIn
{
    public partial class BlinkEdit : editWnd
    {
        public BlinkEdit()
        {
            InitializeComponent();
        }

        public BlinkEdit(blink Blink)
            : base(Blink.Sim)
        {
            InitializeComponent();
            DataContext = program = Blink;
            viewMenu.Add(new viewMenuItemShowPhysicalIOName(this));
        }

        private blink program;

        /// <summary>
        /// Creates the variable that the body names, global or local as the dialog answers.
        /// </summary>
        private void NewVariable_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CreateVariableDlg dlg = new CreateVariableDlg(Sim.Type_bool, program.Body);
                CreateVariableDlg.returnValues answer = dlg.DoModal();
                if (answer == CreateVariableDlg.returnValues.cancel)
                    return;

                IO io = dlg.SelType.createIO(program.Body, answer == CreateVariableDlg.returnValues.local ? program.ProgramBlock : null);
                io.RelatedIO = dlg.RelatedIO;
                if (answer == CreateVariableDlg.returnValues.global)
                    Sim.GlobalVariables.Add(io);
                else
                    program.ProgramBlock.LocalVariables.Add(io);

                program.OnPropertyChanged("PhysicalIOName");
            }
            catch (Exception ex)
            {
                Sim.DisplayException(ex);
            }
        }
    }
}
