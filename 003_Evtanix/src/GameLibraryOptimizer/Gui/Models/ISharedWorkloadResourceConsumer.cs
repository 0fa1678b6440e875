namespace Evtanix.GameLibraryOptimizer.Gui.Models {
    internal interface ISharedWorkloadResourceConsumer {
        bool NeedSharedResource(System.Type ResourceType);
        /// <summary>
        /// The shared resources can only be set here, never read back.
        /// </summary>
        ISharedWorkloadResources SharedWorkloadResources { set; }
    }
}
