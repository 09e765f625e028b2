using System.Text;

namespace plcsim
{
    /**
     * \brief Local variables of a pou
     */
    public class pou_subitem_header : pou_subitem
    {
        /**
         * \copydoc pou_subitem::pou_subitem( pou Owner )
         */
        public pou_subitem_header( pou Owner )
            : base( Owner )
        {
        }

        /**
         * \copydoc pou_subitem::Name
         */
        public override string Name
        {
            get
            {
                // The caption is looked up in the simulator's language table, so it follows the
                // chosen UI language.
                return Owner.Sim.Lng.GetString("LocalVariables");
            }
        }

        /**
         * \copydoc pou_subitem::edit()
         */
        public override editWnd edit()
        {
            // Edits the pou's own LocalVariables collection, so changes made in the window go
            // straight into the pou.
            return new Symbolic( Owner.Sim, Owner, Owner.LocalVariables );
        }
    }
}
