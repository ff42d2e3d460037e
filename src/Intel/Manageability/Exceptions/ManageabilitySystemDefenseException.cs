/*
 * Carries the details of a failed System Defense operation. Besides the message and any inner
 * exception, it records the method that failed, the machine, a failure kind, a hint for the caller
 * and the policy involved. The two shorter constructors chain to the full one and pass an AMT
 * status of 0; the first of them also passes no inner exception.
 */
using System;
using Intel.Manageability.SystemDefense;

namespace Intel.Manageability.Exceptions
{
    /// <summary>Thrown when a System Defense operation fails</summary>
    public class ManageabilitySystemDefenseException : Exception
    {
        /// <summary>The method that failed</summary>
        public string Origin { get; private set; }
        /// <summary>
        /// The address of the machine the operation ran on; SystemDefenseEOI passes its own
        /// MachineAddress here.
        /// </summary>
        public string MachineOrigin { get; private set; }
        public SDFailures Failure { get; private set; }
        /// <summary>
        /// A hint on what the caller can do, empty where there is none; the duplicate-name delete
        /// error puts forceDeleteAll here.
        /// </summary>
        public string Tip { get; private set; }
        /// <summary>The AMT status code, 0 where none</summary>
        public uint PT_STATUS { get; private set; }
        public string PolicyName { get; private set; }

        public ManageabilitySystemDefenseException(string message, string origin, string machineOrigin, SDFailures failure, string tip, string policyName)
            : this(message, origin, machineOrigin, failure, tip, 0, null, policyName)
        {
        }

        public ManageabilitySystemDefenseException(string message, string origin, string machineOrigin, SDFailures failure, string tip, Exception innerException, string policyName)
            : this(message, origin, machineOrigin, failure, tip, 0, innerException, policyName)
        {
        }

        public ManageabilitySystemDefenseException(string message, string origin, string machineOrigin, SDFailures failure, string tip, uint ptStatus, Exception innerException, string policyName)
            : base(message, innerException)
        {
            Origin = origin;
            MachineOrigin = machineOrigin;
            Failure = failure;
            Tip = tip;
            PT_STATUS = ptStatus;
            PolicyName = policyName;
        }
    }
}
