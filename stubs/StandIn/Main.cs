// Stand-in for a plugin: it hands the simulator one language, eight inputs and outputs and one module type.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DrasaRia.PLFile;

namespace plcsim.StandIn
{
    /// <summary>
    /// Built by PLCsim.Init for the id StandIn; its block is not read.
    /// </summary>
    public class Main : PLCsimPlugin
    {
        public Main(PLCsim Sim, plfile_load f)
            : base(Sim)
        {
            Sim.Language_types.Add(new blink_type(Sim));
            Sim.IO_generator.Add(new generator(Sim));
            Sim.HWmodule_types.Add(new module_type(Sim));
        }

        public override void mergeResources(MainWnd wnd)
        {
            wnd.MergeResourceDictionary("/StandIn;component/Brushes.xaml");
        }
    }

    /// <summary>
    /// Bool inputs I0..I7 and outputs Q0..Q7, made once.
    /// </summary>
    public class generator : physicalIOgenerator
    {
        private List<IO> ios = new List<IO>();

        public generator(PLCsim Sim)
            : base(Sim)
        {
            for (uint nr = 0; nr < 8; nr++)
            {
                ios.Add(new IO_bool(Sim.Type_bool, "I" + nr, dataArea.Input, nr));
                ios.Add(new IO_bool(Sim.Type_bool, "Q" + nr, dataArea.Output, nr));
            }
        }

        public override bool reservedName(string name)
        {
            return getIO(name) != null;
        }

        public override IO getIO(string name)
        {
            return ios.Find(io => io.Name == name);
        }

        public override IO getIO(datatype type, dataArea area, uint nr)
        {
            return ios.Find(io => io.Type == type && io.Area == area && io.Nr == nr);
        }
    }

    public class module_type : HWmodule_type
    {
        public module_type(PLCsim Sim)
            : base(Sim)
        {
        }

        public override HWmodule create(HWslot Slot)
        {
            return new module(this, Slot);
        }

        public override HWmodule create(HWslot Slot, plfile_load f)
        {
            return new module(this, Slot);
        }

        public override string TypeId { get { return "module"; } }

        public override string DisplayName { get { return "Stand-in module"; } }
    }

    /// <summary>
    /// Its IO ranges come from the block that the host's IO configuration gives for its slot.
    /// </summary>
    public class module : HWmodule
    {
        public module(HWmodule_type Type, HWslot Slot)
            : base(Type, Slot)
        {
        }

        public override void startSim(plfile_load fs)
        {
            IOstartIn = fs.readUI32();
            IOcountIn = fs.readUI32();
            IOstartOut = fs.readUI32();
            IOcountOut = fs.readUI32();
            OnPropertyChanged("DisplayIOBase");
        }

        public override string DisplayIOBase
        {
            get { return IOstartIn.ToString(); }
        }

        public override FrameworkElement Settings
        {
            get
            {
                TextBlock t = new TextBlock();
                t.Text = string.Format("{0} {1} {2} {3}", IOstartIn, IOcountIn, IOstartOut, IOcountOut);
                return t;
            }
        }
    }
}
