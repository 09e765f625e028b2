// Stand-in for the PLC device that Transfer sends the program to: devices are not rebuilt here.
namespace plcsim
{
    /// <summary>
    /// Keeps the program that Transfer sends as the PLC's program.
    /// </summary>
    public class StandInPLC : transferRoutine
    {
        private PLCsim sim;

        public StandInPLC(PLCsim Sim)
        {
            sim = Sim;
        }

        /// <summary>
        /// The program as PLCsim.save() wrote it at the last transfer, or null
        /// </summary>
        public string Program { get; private set; }

        public override void Transfer()
        {
            Program = sim.save();
        }

        /// <summary>
        /// The stand-in has no monitoring to end.
        /// </summary>
        public override void EndMonitor()
        {
        }
    }
}
