namespace Evtanix.GameLibraryOptimizer.Gui.Models {
    internal interface ISharedWorkloadResources {
        /// <summary>
        /// The class and new() constraints let Get build a T with new T().
        /// </summary>
        T Get<T>() where T : class, new();
        void Release(object Resource);
    }
}
