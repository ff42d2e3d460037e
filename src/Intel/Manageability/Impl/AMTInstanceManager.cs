using System;
using Intel.Manageability.SystemDefense;

namespace Intel.Manageability.Impl
{
    /// <summary>One AMT machine and the parts of the SDK that work on it</summary>
    public class AMTInstanceManager : IDisposable
    {
        private readonly PolicyStoreManager policyStore;

        /// <summary>
        /// Device must be set before the policy store is built, because the SystemDefenseEOI
        /// constructor reads Device from this instance.
        /// </summary>
        public AMTInstanceManager(string machineAddress, IAMTDevice device)
        {
            MachineAddress = machineAddress;
            Device = device;
            policyStore = new PolicyStoreManager(this, new SystemDefenseEOI(this));
        }

        public string MachineAddress { get; private set; }

        /// <summary>The AMT release, as the machine reports it</summary>
        public string Version
        {
            get { return Device.Version; }
        }

        public IPolicyStore PolicyStore
        {
            get { return policyStore; }
        }

        internal IAMTDevice Device { get; private set; }

        /// <summary>
        /// Only the policy store is disposed; Device is not disposed here.
        /// </summary>
        public void Dispose()
        {
            policyStore.Dispose();
        }
    }
}
