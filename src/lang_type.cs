namespace plcsim
{
    /**
     * \brief Base class for the type of a programming language
     */
    public abstract class lang_type : PLCsimItem
    {
        /**
         * \brief The name of this language type
         */
        public abstract string Name { get;}

        /**
         * \brief Create a new language instance
         * \param[in] p The pou this language should belong to
         */
        public abstract lang Create(pou p);

        /**
         * \brief The Id of this program language as string for file saving
         */
        public abstract string Id { get;}

        /**
         * \brief Constructor
         * \param[in] Sim Simulator
         */
        protected lang_type(PLCsim Sim)
            : base(Sim)
        {
        }
    }
}
