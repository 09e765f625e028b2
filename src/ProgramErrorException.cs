using System;

namespace plcsim
{
    /// <summary>
    /// This exception is a kind of base exception, its massage is setted in its subclass.
    /// </summary>
    public class ProgramErrorException : Exception
    {
        /// <summary>
        /// Without a message, Message falls back to the standard text naming the exception type.
        /// </summary>
        public ProgramErrorException() { }
        public ProgramErrorException(string message) : base(message) { }
        public ProgramErrorException(string message, Exception innerException) : base(message, innerException) { }

    }

}
