/*
 * Format checks for e-mail addresses and international phone numbers; both return false for null
 * or empty input rather than throwing.
 */
using System;
using System.Text.RegularExpressions;

namespace selmelia.Core.Extensions
{
    public static class StringValidationExtension
    {
        public static bool IsEmailAddress(this string value)
        {
            var regex = new Regex("^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,3})+)$");

            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            return regex.IsMatch(value);
        }

        /// <summary>
        /// Accepts 8 to 15 digits after a 00 or + prefix, so "+491701234567" passes; embedded
        /// spaces or dashes fail the ulong parse.
        /// </summary>
        public static bool IsPhoneNumber(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            //must start with 00 or +
            if (!value.StartsWith("00") && !value.StartsWith("+"))
            {
                return false;
            }

            // TrimStart removes every leading 0 and + character, including zeros after the prefix:
            // "+0049170" becomes "49170".
            var cleanValue = value.TrimStart('0', '+');

            //length
            if (cleanValue.Length < 8 || cleanValue.Length > 15)
            {
                return false;
            }

            //Is it a int
            if (!ulong.TryParse(cleanValue, out _))
            {
                return false;
            }

            return true;
        }
    }
}
