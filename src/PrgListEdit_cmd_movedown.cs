/*
 * Moves the selected program one place down in the editor's list and, when present, in the
 * simulator's program list, then reselects it and refreshes the tool states; updateTool enables
 * this only for a selected program that is not last.
 */
using System;
using System.Collections.Generic;

namespace plcsim
{
    /**
     * \brief Command to move down program in prg list.
     */
    public class PrgListEdit_cmd_movedown : PrgListEdit_command
    {
        /**
         * \copydoc PrgListEdit_command::PrgListEdit_command(PrgListEdit Owner)
         */
        public PrgListEdit_cmd_movedown( PrgListEdit Owner )
            : base( Owner )
        {
        }

        /**
         * \copydoc PrgListEdit_command::Click()
         */
        public override void Click()
        {
            prg Prg = owner.Selected;
            int index = owner.List.IndexOf( Prg );
            owner.List.Remove( Prg );
            // The index is taken before removal, so inserting at index + 1 puts the program after
            // its old successor; for example, index 2 of 5 ends at index 3.
            owner.List.Insert( index + 1, Prg );

            // The simulator's order is looked up on its own, because the program's position there
            // can differ from its position in the editor list.
            if( ( index = owner.Sim.Prgs.IndexOf( Prg ) )>=0 )
            {
                owner.Sim.Prgs.Remove( Prg );
                owner.Sim.Prgs.Insert( index + 1, Prg );
            }

            // Selects the moved program again so it stays selected after it was removed and
            // inserted.
            owner.items.SelectedItem = Prg;
            owner.ToolWnd.updateTools();
        }

        /**
         * \copydoc PrgListEdit_command::updateTool()
         */
        public override void updateTool()
        {
            if( owner.Selected == null )
                Enable = false;
            else
                Enable = owner.List.IndexOf( owner.Selected ) < owner.List.Count - 1;
        }
    }
}
