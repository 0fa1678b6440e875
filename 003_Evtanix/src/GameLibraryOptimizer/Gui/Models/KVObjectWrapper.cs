/*
 * Wraps a KVObject so a child can be looked up by name through an indexer, matching ordinally and
 * ignoring case; when no child matches, the wrapper holds null.
 */
using ValveKeyValue;
using System.Linq;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    class KVObjectWrapper
    {
        public KVObject KVObject;

        public KVObjectWrapper(KVObject KVObject)
        {
            this.KVObject = KVObject;
        }

        public KVObjectWrapper this[string Key]
        {
            get
            {
                var child = KVObject.Children.FirstOrDefault(x => string.Compare(x.Name, Key, System.StringComparison.OrdinalIgnoreCase) == 0);
                return new KVObjectWrapper(child);
            }
        }
    }
}
