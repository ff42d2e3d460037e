namespace Intel.Manageability.SystemDefense
{
    /// <summary>The limits of the AMT's System Defense</summary>
    public struct GeneralSystemDefenseCapabilities
    {
        /// <summary>
        /// Set only inside the assembly, copied from the device.
        /// </summary>
        public uint MaxSupportedPolicies { get; internal set; }
        public uint MaxSupportedFilters { get; internal set; }
    }
}
