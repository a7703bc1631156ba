/*
 * Named list of items; Items is created in the constructor and cannot be replaced from outside,
 * but its contents can still be changed directly.
 */
using System;
using System.Collections.Generic;

namespace cz.ZentaVia.Core
{
    [Serializable]
    public class ItemGroup<T>
    {
        public string Name { get; set; }
        public List<T> Items { get; private set; }

        public ItemGroup(string name)
        {
            Name = name;
            Items = new List<T>();
        }

        public void Add(T item)
        {
            Items.Add(item);
        }
    }
}
