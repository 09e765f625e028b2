using System;
using System.Linq;
using System.Text;
using DrasaRia.PLFile;
using System.Collections.ObjectModel;

namespace plcsim
{
    /**
     * \brief Base class of program blocks \ref prg and \ref fnc
     */
    public abstract class pou : PLCsimItem
    {
        private lang language;
        private ObservableCollection<IO> localVariables = new ObservableCollection<IO>();
        /**
         * \brief Program Variables, see lang::initIOinst for details
         */
        public object[] IOinst;
        private string name;
        private string comment;
        ObservableCollection<pou_subitem> subitems = new ObservableCollection<pou_subitem>();

        /**
         * \brief Constructor
         * \param[in] l The language of this program
         */
        protected pou( lang_type l ):base(l.Sim)
        {
            // The language object is created with this pou as its owner before the sub elements
            // that rely on it are added.
            language = l.Create( this );
            // Header comes before body, so SubItems lists local variables first and the program
            // second.
            subitems.Add( new pou_subitem_header( this ) );
            subitems.Add( new pou_subitem_body( this ) );
        }

        /**
         * \brief The language of this program
         */
        public lang Language
        {
            get
            {
                return language;
            }
            set
            {
                language = value;
                OnPropertyChanged( "Language" );
            }
        }

        /**
         * \brief Get a variable by name, local variables first, then the simulator's variables
         * \throw Throws InvalidDatatypeException, if a local variable has another datatype
         */
        public IO getIO( datatype type, string name )
        {
            // Local names hide simulator variables of the same name. A matching name with another
            // type throws rather than falling back to the simulator.
            foreach( IO io in localVariables )
            {
                if( io.Name == name )
                {
                    if( io.Type != type )
                        throw new InvalidDatatypeException( io.Type, type );

                    return io;
                }
            }

            // Not found locally, so the lookup passes to the simulator's variables.
            return Sim.getIO(type, name );
        }

        /**
         * \brief Symbol list for program variables
         */
        public ObservableCollection<IO> LocalVariables
        {
            get
            {
                return localVariables;
            }
        }

        /**
         * \brief Initialize instance data of program blocks
         * \throw Throws NotPresentException, if needed inputs, memory fields or outputs are missing
         * \throw Throws ElementCreateException, if creation of symbol collection fails
         */
        public virtual void initIOinst()
        {
            // One slot for each local variable; each variable gets its own position, e.g. 3 locals
            // give slots 0 to 2.
            int count = localVariables.Count();
            IOinst = new object[ count ];
            for( int i = 0 ; i < count ; i++ )
                localVariables[ i ].initInstData( i );
        }

        /**
         * \brief Name of the program block
         */
        public string Name{
            get
            {
                return name;
            }

            set
            {
                // Raises a change notice only on a real change, so setting the same value again
                // triggers no UI update.
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /**
         * \brief Comment of the program block
         */
        public string Comment
        {
            get
            {
                return comment;
            }

            set
            {
                // Raises a change notice only on a real change, so setting the same value again
                // triggers no UI update.
                if (comment != value)
                {
                    comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }


        /**
         * \brief Elements of this pou
         */
        public ObservableCollection<pou_subitem> SubItems
        {
            get
            {
                return subitems;
            }
        }

        /**
         * \copydoc base_create::save
         */
        public void save( plfile_save file )
        {
            // The language Id is written ahead of the block, so a loader can pick the language
            // type before reading the contents.
            file.writeId( language.Type.Id );
            using( plfile_save l = file.startBlock() )
            {
                l.writeId( "name" );
                l.writeString( name );
                l.writeLiterally( "\n" );

                // An empty or whitespace comment is not written at all, so loading it back leaves
                // Comment unchanged.
                if (!String.IsNullOrWhiteSpace(comment))
                {
                    l.writeId("comment");
                    l.writeString(comment);
                    l.writeLiterally("\n");
                }

                // The symbols entry is written only when there are local variables.
                if( localVariables.Count > 0 )
                {
                    l.writeId("symbols");
                    Sim.save_symbols(localVariables, l);
                }

                // The body is always written last, after the symbols its code may refer to.
                l.writeId("body");
                language.save( l );
            }
        }

        /**
         * \copydoc base_create::load
         */
        public void load( plfile_load file )
        {
            // Entries are read by keyword, so their order in the file does not matter to this
            // loop.
            using( plfile_load l = file.startBlock(true) )
            {
                while( l.findNext() )
                {
                    string cmd = l.readId();
                    switch( cmd )
                    {
                        case "name":
                            Name = l.readString();
                            break;

                        case "comment":
                            Comment = l.readString();
                            break;

                        case "symbols":
                            // Loaded symbols are added to the existing localVariables collection.
                            Sim.load_symbols( localVariables, l, this );
                            break;

                        case "body":
                            language.load( l );
                            break;

                        default:
                            // An unknown keyword is reported through the loader's error call along
                            // with its name.
                            l.error( Sim.Lng.GetString( "Err_LoadUnknown" ) + " " + String.Format( Sim.Lng.GetString( "Err_LoadUnknownCmdPrg" ), cmd ) );
                            break;
                    }
                }
            }
        }


    }
}
