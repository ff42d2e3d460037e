using System;

namespace Intel.Manageability.Exceptions
{
    /// <summary>Thrown when a caller supplies invalid input</summary>
    public class ManageabilityIllegalInputException : Exception
    {
        /// <summary>
        /// The message is the only detail this exception carries.
        /// </summary>
        public ManageabilityIllegalInputException(string message)
            : base(message)
        {
        }
    }
}
