using System;
using DrasaRia.PLFile;
using System.Collections.ObjectModel;

namespace plcsim
{
    /**
     * \brief A task runs its programs, in order, once each simulation cycle
     */
    public class task : PLCsimItem
    {
        private string name;
        private ObservableCollection<prg> prgs = new ObservableCollection<prg>();

        /**
         * \brief Constructor
         * \param[in] Sim Simulator
         */
        public task( PLCsim Sim )
            : base( Sim )
        {
        }

        /**
         * \brief Load one task entry, as save wrote it
         * \param[in] Sim Simulator, whose programs are loaded already
         * \param[in] file File to load from
         */
        public task( PLCsim Sim, plfile_load file )
            : base( Sim )
        {
            using( plfile_load l = file.startBlock( true ) )
            {
                while( l.findNext() )
                {
                    string cmd = l.readId();
                    switch( cmd )
                    {
                        case "name":
                            Name = l.readString();
                            break;

                        case "prg":
                            // Programs are found by name among the simulator's programs.
                            string prgName = l.readString();
                            prg found = null;
                            foreach( prg p in Sim.Prgs )
                            {
                                if( p.Name == prgName )
                                {
                                    found = p;
                                    break;
                                }
                            }

                            if( found == null )
                                l.error( Sim.Lng.GetString( "Err_LoadUnknown" ) + " " + String.Format( Sim.Lng.GetString( "Err_LoadUnknownTaskPrg" ), prgName ) );
                            else
                                prgs.Add( found );
                            break;

                        default:
                            l.error( Sim.Lng.GetString( "Err_LoadUnknown" ) + " " + String.Format( Sim.Lng.GetString( "Err_LoadUnknownCmdTask" ), cmd ) );
                            break;
                    }
                }
            }
        }

        /**
         * \brief Name of the task
         */
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /**
         * \brief The programs this task runs, in order (the same objects as in PLCsim.Prgs)
         */
        public ObservableCollection<prg> Prgs
        {
            get
            {
                return prgs;
            }
        }

        /**
         * \brief Save this task as one entry: a block with its name and its programs' names
         */
        public void save( plfile_save file )
        {
            using( plfile_save l = file.startBlock() )
            {
                l.writeId( "name" );
                l.writeString( name );
                l.writeLiterally( "\n" );

                foreach( prg p in prgs )
                {
                    l.writeId( "prg" );
                    l.writeString( p.Name );
                    l.writeLiterally( "\n" );
                }
            }
        }

        /**
         * \brief Run one cycle: each program in order
         * \param[in] deltaT Duration of the current simulation step
         */
        public void simulate( double deltaT )
        {
            foreach( prg p in prgs )
                p.Language.simulate( deltaT, p.Language.getInstData() );
        }
    }
}
