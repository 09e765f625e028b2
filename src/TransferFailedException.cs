using System;

namespace plcsim
{
    /// <summary>
    /// an exception for some transfer failed sufoation.
    /// </summary>
    public class TransferFailedException : Exception
    {
        /// <summary>
        /// The second overload also keeps the underlying cause as InnerException.
        /// </summary>
        public TransferFailedException(string message) : base(message) { }
        public TransferFailedException(string message, Exception innerException) : base(message,innerException) { }
    }
}
