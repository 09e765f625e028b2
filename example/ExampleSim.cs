using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;

namespace plcsim.example
{
    /// <summary>
    /// The shortest host: it starts the simulator, runs its cycles and ends with its window.
    /// </summary>
    public class ExampleSim : PLCsim
    {
        private string ioConfig;

        public ExampleSim(string init, string IOconfig)
            : base(IntPtr.Zero)
        {
            ioConfig = IOconfig;
            Cultures = new List<CultureInfo> { CultureInfo.InvariantCulture };
            Init(init);
            Current_transferRoutine = new StandInPLC(this);
        }

        public override void trySetRunMode(runModes runMode)
        {
            setRunMode(runMode, true);
        }

        /// <summary>
        /// The hardware the PLC reports: each slot in order is an optional module id and an
        /// optional block, e.g. "module{0 8 0 8} {} module{8 8 8 8}".
        /// </summary>
        public override string IOConfig()
        {
            return ioConfig;
        }

        /// <summary>
        /// The window cancels every close and only hides itself, so the application ends here.
        /// </summary>
        public override bool notifyClose()
        {
            Application.Current.Shutdown();
            return true;
        }

        [STAThread]
        public static void Main(string[] args)
        {
            Application app = new Application();
            ExampleSim sim = new ExampleSim(args.Length > 0 ? args[0] : "_ADVANCED_ _HWCONFIG_{4} StandIn", args.Length > 1 ? args[1] : "");
            // Run starts as simulate before anything was started; the Run button then starts it.
            sim.setRunMode(runModes.stop, true);
            sim.fileNew();
            sim.openWnd();

            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += delegate
            {
                if (sim.Run == runModes.simulate)
                {
                    try
                    {
                        sim.isSimulating = true;
                        try
                        {
                            sim.simulate(timer.Interval.TotalSeconds);
                        }
                        finally
                        {
                            sim.isSimulating = false;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing program stops the simulation, which waits for isSimulating.
                        sim.setRunMode(runModes.stop, true);
                        sim.DisplayException(e);
                    }
                }
            };
            timer.Start();

            app.Run();
        }
    }
}
