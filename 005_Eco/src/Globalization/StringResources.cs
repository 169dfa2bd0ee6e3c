/*
 * Exposes a static string lookup that forwards its object and key unchanged to
 * ResManager.GetString.
 */
using System;
using System.Resources;

namespace Eco.Globalization
{
    public abstract class StringResources
    {
        public static string GetString(Object classType, string key)
        {
            return ResManager.GetString(classType, key);
        }
    }
}
