/*
 * Serializable holders that pair an integer ID with a name or with a value of any type; they store
 * values and check nothing.
 */
using System;

namespace cz.ZentaVia.Core
{
    public interface IIDNameBag
    {
        int ID { get; set; }
        string Name { get; set; }
    }

    [Serializable]
    public class IDNameBag : IIDNameBag
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    [Serializable]
    public class IDDataBag<T>
    {
        public int ID { get; set; }
        public T Data { get; set; }
    }
}
