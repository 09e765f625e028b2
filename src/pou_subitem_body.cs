using System.Text;

namespace plcsim
{
    /**
     * \brief Body of a pou
     */
    public class pou_subitem_body : pou_subitem
    {
        /**
         * \copydoc pou_subitem::pou_subitem( pou Owner )
         */
        public pou_subitem_body( pou Owner )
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
                return Owner.Sim.Lng.GetString( "Program" );
            }
        }

        /**
         * \copydoc pou_subitem::edit()
         */
        public override editWnd edit()
        {
            // The body's editor comes from the pou's current language, so replacing Language
            // changes which editor opens.
            return Owner.Language.edit();
        }
    }
}
