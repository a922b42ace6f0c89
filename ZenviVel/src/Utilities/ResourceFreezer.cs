/*
 * Walks a WPF ResourceDictionary and freezes whatever it can: top-level values first, then each
 * merged dictionary recursively. Frozen Freezables become read-only and can be used across
 * threads.
 */
using System.Linq;
using System.Windows;

namespace ZenviVel.Utilities
{
    public static class ResourceFreezer
    {

        public static void FreezeAllStylesAndResources(ResourceDictionary dictionary)
        {
            // 迭代 ResourceDictionary 中的所有资源
            foreach (object resource in dictionary.Values)
            {

                TryFreezeResource(resource);
            }


            foreach (var mergedResource in dictionary.MergedDictionaries)
            {
                FreezeAllStylesAndResources(mergedResource);
            }
        }


        private static void TryFreezeResource(object resource)
        {


            if (resource is Style style)
            {

                // Sealed styles are left alone. Otherwise only plain Setter values are frozen,
                // since OfType skips other setter kinds, and the style itself is never sealed
                // here.
                if (!style.IsSealed)
                {

                    foreach (var setter in style.Setters.OfType<Setter>())
                    {
                        if (setter.Value is Freezable freezable && freezable.CanFreeze)
                        {
                            freezable.Freeze();
                        }
                    }
                }
                return;
            }



            // A Freezable that cannot freeze falls through to the dictionary check and is then
            // left as it is.
            if (resource is Freezable freezableResource && freezableResource.CanFreeze)
            {
                freezableResource.Freeze();
                return;
            }

            // 如果是 ResourceDictionary，递归处理
            if (resource is ResourceDictionary nestedDictionary)
            {
                FreezeAllStylesAndResources(nestedDictionary);
            }


        }
    }



}
