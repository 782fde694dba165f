using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.Reports.JSON
{
    /// <summary>
    /// The object a JSON result file holds: one member named after the result type
    /// (VSCResultJSON items go under "VSCResults"), as ROLResultJSON writes "ROLResults".
    /// </summary>
    public class EntityJSON<T> : Dictionary<string, object> where T : IEnumerable
    {
        public EntityJSON(T results)
        {
            var itemType = typeof(T).GetGenericArguments().FirstOrDefault() ?? typeof(object);
            var name = itemType.Name.EndsWith("JSON") ? itemType.Name.Substring(0, itemType.Name.Length - 4) : itemType.Name;
            Add(name + "s", results);
        }
    }

    /// <summary>A JSON result file holding an array of results, named as EntityJSON names it.</summary>
    public class DynamicJsonArray<T> : EntityJSON<T> where T : IEnumerable
    {
        public DynamicJsonArray(T results) : base(results) { }
    }
}
