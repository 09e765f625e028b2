// Stand-in for a plugin: a language whose program is the name of one bool variable that it toggles each second.
using System;
using DrasaRia.PLFile;

namespace plcsim.StandIn
{
    public class blink_type : lang_type
    {
        public blink_type(PLCsim Sim)
            : base(Sim)
        {
        }

        public override string Name { get { return "Blink"; } }

        public override string Id { get { return "blink"; } }

        public override lang Create(pou p)
        {
            return new blink(p, this);
        }
    }

    public class blink : lang
    {
        private string body = "";
        private double time = 0;

        public blink(pou p, lang_type Type)
            : base(p, Type)
        {
        }

        /// <summary>
        /// The name of the bool variable to toggle
        /// </summary>
        public string Body
        {
            get { return body; }
            set
            {
                if (body != value)
                {
                    body = value;
                    OnPropertyChanged("Body");
                    OnPropertyChanged("PhysicalIOName");
                }
            }
        }

        /// <summary>
        /// Seconds since the last toggle
        /// </summary>
        public double Time
        {
            get { return time; }
        }

        /// <summary>
        /// The name of the physical IO that the body's variable is linked to, else empty
        /// </summary>
        public string PhysicalIOName
        {
            get
            {
                IO io = ProgramBlock.getIO(Sim.Type_bool, body);
                return (io != null && io.RelatedIO != null && io.RelatedIO.Physical) ? io.RelatedIO.Name : "";
            }
        }

        public override editWnd edit()
        {
            return new BlinkEdit(this);
        }

        public override void save(plfile_save file)
        {
            file.writeString(body);
        }

        public override void load(plfile_load file)
        {
            Body = file.readString();
        }

        public override void simulate(double deltaT, object instData)
        {
            time += deltaT;
            while (time >= 1)
            {
                time -= 1;
                IO_bool io = ProgramBlock.getIO(Sim.Type_bool, body) as IO_bool;
                if (io != null)
                    io.Value = !io.Value;
            }
            OnPropertyChanged("Time");
        }

        public override object getInstData()
        {
            return ProgramBlock.IOinst;
        }

        public override bool IsEmpty
        {
            get { return String.IsNullOrWhiteSpace(body); }
        }

        public override void stopSim()
        {
            time = 0;
            OnPropertyChanged("Time");
        }
    }
}
