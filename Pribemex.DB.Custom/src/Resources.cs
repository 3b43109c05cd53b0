/*
 * Looks a text up through the shared extension lookup first, then in this project's Lang resources
 * when that is blank, returning empty rather than null.
 */
using System.CodeDom.Compiler;
using System.Resources;
using Pribemex.DB.Base;
using Pribemex.DB.Custom.Properties;

namespace Pribemex.DB.Custom
{
    internal static class Resources
    {
        public static string GetText(string name)
        {
            var text = ResourcesExtensions.GetText(name);
            if (string.IsNullOrWhiteSpace(text))
            {
                text = Lang.ResourceManager.GetString(name);
            }
            return text ?? string.Empty;
        }
    }
}
