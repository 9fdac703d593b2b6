using System;
using System.Collections.Generic;

namespace DB
{
    public static class IDIndex
    {
        /// <summary>
        /// The rows of table T keyed by their integer ID.
        /// </summary>
        public static Dictionary<int, T> Of<T>(Func<T, int> id)
        {
            Dictionary<int, T> index = new Dictionary<int, T>();
            foreach (T row in GSStaticData<T>.data.Values)
            {
                index[id(row)] = row;
            }
            return index;
        }
    }
}
