namespace plcsim
{
    /**
     * \brief Sub element of a pou (header or body).
     */
    public abstract class pou_subitem
    {
        /// <summary>
        /// Set once in the constructor; a sub element never changes its pou.
        /// </summary>
        private pou owner;

        /**
         * \copydoc PLCsimItem::Name
         */
        public abstract string Name {get;}

        /**
         * \brief Edit this sub element
         * \return Returns created edit window
         */
        public abstract editWnd edit();

        /**
         * \brief Constructor
         * \param[in] Owner Sets value of owner field, see Owner for details
         */
        public pou_subitem( pou Owner )
        {
            // Each sub element is tied to one pou, which builds its header and body itself.
            owner = Owner;
        }

        /**
         * \brief The owning pou of this sub element
         */
        public pou Owner
        {
            get
            {
                return owner;
            }
        }
    }
}
