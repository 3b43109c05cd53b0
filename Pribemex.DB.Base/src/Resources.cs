/*
 * Looks up a localized text by name, first in the resource extensions and then, if that is blank,
 * in Lang.
 */
using Pribemex.DB.Base.Properties;

namespace Pribemex.DB.Base
{
    internal static class Resources
    {
        public static string GetText(string name)
        {
            var ret = ResourcesExtensions.GetText(name);
            if (string.IsNullOrWhiteSpace(ret))
            {
                ret = Lang.ResourceManager.GetString(name);
            }

            return ret;
        }
    }
}
