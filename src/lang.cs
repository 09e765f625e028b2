using System;
using DrasaRia.PLFile;

namespace plcsim
{
    /**
     * \brief Base class for the all language programming elements
     */
    public abstract class lang : PLCsimItem
    {

        private pou programBlock;
        private lang_type type;

        /**
         * \brief Open a window to edit body of a pou
         * \return Returns created edit window
         */
        public abstract editWnd edit();

        /**
         * \brief Save this body (see base_create::save)
         */
        public abstract void save( plfile_save file );

        /**
         * \brief Load body of a pou (see base_create::load)
         */
        public abstract void load( plfile_load file );

        
        /**
         * \brief Simulate this program
         * \param[in] deltaT Duration of the current simulation step
         * \param[in] instData See #instData
         * \throw Throws an exception, if simulation of a program block fails
         * \throw Throws UnknownDatatypeException, if the input or output datatype is undefined
         * \throw Throws ImageTableAccessException, if input or output are defined in the configuration and an expansion module is missing
         * \throw Throws UnknownDataTypeException, if there is undefined data type used.
         * \throw Throws NotPresentException, if a program has to access an output or memory field that doesn't exist.
         * \throw Throws NotImplementedException, if there is something used, that isn't implemented yet.
         */
        public abstract void simulate( double deltaT, object instData );

        /**
         * \brief Get current instance data
         */
        public abstract object getInstData();

        /**
         * \brief true, if this body is empty, otherwise false
         */
        public abstract bool IsEmpty { get; }

        /**
         * \brief Constructor
         * \param[in] p Set value of programBlock field, see ProgramBlock for details
         * \param[in] Type Sets value of type field, see Type for details
         */
        protected lang( pou p, lang_type Type ) : base(p.Sim)
        {
            // Both values are fixed here; a lang stays bound to one pou and one language type.
            programBlock = p;
            type = Type;
        }

        /**
         * \brief The pou, this program belongs to
         */
        public pou ProgramBlock
        {
            get
            {
                return programBlock;
            }
        }

        /**
         * \brief The type of the current program
         */
        public lang_type Type
        {
            // Its Id is what pou.save writes ahead of the block, so it must match the Id the
            // loader expects.
            get
            {
                return type;
            }
        }

        /**
         * \brief Stop a running simulation
         */
        public virtual void stopSim()
        {
        }
    }
}
