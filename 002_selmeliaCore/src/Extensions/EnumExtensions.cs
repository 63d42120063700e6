/*
 * Turns enum values into localized display text. ToDisplayString starts from the member name and
 * swaps in the DisplayAttribute Name when GetAttribute finds one. It uses the result as a key into
 * the Strings resources, falling back to the key itself when no resource matches.
 */
using System;
using System.Text;
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using selmelia.Core.Resources;

namespace selmelia.Core.Extensions
{
    public static class EnumExtensions
    {
        public static string ToDisplayString(this Enum enumValue)
        {
            string name = enumValue.ToString();
            DisplayAttribute attribute = GetAttribute<DisplayAttribute>(enumValue);
            if (attribute != null)
            {
                name = attribute.Name;
            }

            return Strings.ResourceManager.GetString(name, Strings.Culture) ?? name;
        }

        public static T GetAttribute<T>(Enum enumValue) where T : Attribute
        {
            // Looks up the declared field named by ToString, so it relies on the value being a
            // single named member; it returns null when that member has no attribute of type T.
            return enumValue
                .GetType()
                .GetTypeInfo()
                .GetDeclaredField(enumValue.ToString())
                .GetCustomAttribute<T>();
        }
    }
}
