// Stand-ins for the inspector plug-ins NaughtyAttributes and Malee's reorderable lists: their
// attributes do nothing outside the editor; ReorderableArray is a list.
using System;
using System.Collections.Generic;

namespace NaughtyAttributes
{
    public class BoxGroupAttribute : Attribute
    {
        public BoxGroupAttribute(string name = "") { }
    }

    public class ReorderableListAttribute : Attribute
    {
    }
}

namespace Malee
{
    public class ReorderableAttribute : Attribute
    {
    }

    [Serializable]
    public class ReorderableArray<T> : List<T>
    {
    }
}
