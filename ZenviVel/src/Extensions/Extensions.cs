/*
 * Builds a new list from each item's Clone result, in the original order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviVel.Extensions
{
    public static class Extensions
    {
        public static List<T>? Clone<T>(this List<T> listToClone) where T : ICloneable
        {
            return listToClone.Select(item => (T)item.Clone()).ToList();
        }
    }
}
