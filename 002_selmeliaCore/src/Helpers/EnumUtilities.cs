/*
 * Reads a struct type's default from a DefaultValue attribute on the type itself. It falls back to
 * default(TEnum), which is zero for an enum.
 */
namespace selmelia.Core.Helpers
{
    public static class EnumUtilities
    {
        public static TEnum GetDefaultValue<TEnum>() where TEnum : struct
        {
            var attributes = (System.ComponentModel.DefaultValueAttribute[])typeof(TEnum).GetCustomAttributes(typeof(System.ComponentModel.DefaultValueAttribute), false);
            if (attributes.Length > 0)
                return (TEnum)attributes[0].Value;
            return default(TEnum);
        }
    }
}
