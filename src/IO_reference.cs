namespace plcsim
{
    /// <summary>
    /// Why an IO notifies the objects that reference it
    /// </summary>
    public enum Reference_Reason { nameChange, valueChange };

    /// <summary>
    /// An object that uses an IO and is told when the IO is deleted or changes
    /// </summary>
    public interface IO_reference
    {
        /// <summary>
        /// The IO instance is deleted
        /// </summary>
        void IO_deleted(IO instance);

        /// <summary>
        /// The IO instance has changed name or value
        /// </summary>
        void IO_notify(IO instance, Reference_Reason reason);
    }
}
