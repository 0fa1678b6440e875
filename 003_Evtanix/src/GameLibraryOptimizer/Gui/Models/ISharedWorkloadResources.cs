using System;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// Shared workload resources.
    /// </summary>
    internal interface ISharedWorkloadResources
    {
        /// <summary>
        /// Gets or creates a resource.
        /// The class and new() constraints let Get build a T with new T().
        /// </summary>
        /// <typeparam name="T">Enforces a default constructor if the resource is created.</typeparam>
        /// <returns>A shared resource.</returns>
        T Get<T>() where T : class, new();

        /// <summary>
        /// Releases a resource.
        /// </summary>
        /// <param name="Resource">A resource.</param>
        void Release(object Resource);
    }
}
