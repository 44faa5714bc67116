// Stand-in for AYellowpaper's Serialized Dictionary (Unity asset package, not served by any registry).
using System.Collections.Generic;

namespace AYellowpaper.SerializedCollections
{
    /// <summary>
    /// A plain Dictionary here; the package's class also hooks into Unity serialization.
    /// </summary>
    [System.Serializable]
    public class SerializedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
