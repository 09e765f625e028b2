namespace plcsim
{
    /**
     * \brief A program, run by the tasks that list it
     */
    public class prg : pou
    {
        /**
         * \copydoc pou::pou( lang_type l )
         */
        public prg( lang_type l )
            : base( l )
        {
        }

        /**
         * \brief Stop a running simulation of this program
         */
        public void stopSim()
        {
            Language.stopSim();
        }
    }
}
