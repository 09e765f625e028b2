namespace plcsim
{
    /// <summary>
    /// Sends the program to a PLC; the host or a plugin hands one in through
    /// PLCsim.Current_transferRoutine.
    /// </summary>
    public abstract class transferRoutine
    {
        /// <summary>
        /// Menu Transfer
        /// </summary>
        public abstract void Transfer();

        /// <summary>
        /// Called when the simulator leaves monitor mode
        /// </summary>
        public abstract void EndMonitor();
    }
}
