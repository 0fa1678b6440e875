namespace Evtanix.GameLibraryOptimizer.Gui.Models {
    /// <summary>
    /// Shared workload resource consumer.
    /// </summary>
    internal interface ISharedWorkloadResourceConsumer {
        /// <summary>
        /// Indicates the necessity of physical presence of the resource corresponding to a type.
        /// The consumer may return true even if not using, but should return false if no more
        ///  using.
        /// </summary>
        bool NeedSharedResource(System.Type ResourceType);
        /// <summary>
        /// The shared resources can only be set here, never read back.
        /// </summary>
        ISharedWorkloadResources SharedWorkloadResources { set; }
    }
}
