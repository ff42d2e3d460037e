/*
 * Gives the parts of an AMT instance read access to that instance's machine address and AMT
 * release, both fetched from the AMTInstanceManager on each read.
 */
namespace Intel.Manageability.Impl
{
    /// <summary>The base of the parts of an AMT instance</summary>
    internal abstract class BaseImpl
    {
        private readonly AMTInstanceManager amtInstanceManager;

        protected BaseImpl(AMTInstanceManager amtInstanceMng)
        {
            amtInstanceManager = amtInstanceMng;
        }

        protected string Version
        {
            get { return amtInstanceManager.Version; }
        }

        protected string MachineAddress
        {
            get { return amtInstanceManager.MachineAddress; }
        }
    }
}
