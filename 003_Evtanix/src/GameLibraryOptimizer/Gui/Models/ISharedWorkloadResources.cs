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

    /// <summary>
    /// Shared workload resource consumer.
    /// </summary>
    internal interface ISharedWorkloadResourceConsumer
    {
        /// <summary>
        /// Indicates the necessity of physical presence of the resource corresponding to a type.
        /// The consumer may return true even if not using, but should return false if no more
        ///  using.
        /// </summary>
        bool NeedSharedResource(Type Type);
    }
}
