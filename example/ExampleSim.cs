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
        public ExampleSim(string init)
            : base(IntPtr.Zero)
        {
            Cultures = new List<CultureInfo> { CultureInfo.InvariantCulture };
            Init(init);
            Current_transferRoutine = new StandInPLC(this);
        }

        public override void trySetRunMode(runModes runMode)
        {
            setRunMode(runMode, true);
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
            ExampleSim sim = new ExampleSim(args.Length > 0 ? args[0] : "_ADVANCED_ _HWCONFIG_{4}");
            sim.fileNew();
            sim.openWnd();

            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += delegate
            {
                if (sim.Run == runModes.simulate)
                {
                    sim.isSimulating = true;
                    sim.simulate(timer.Interval.TotalSeconds);
                    sim.isSimulating = false;
                }
            };
            timer.Start();

            app.Run();
        }
    }
}
