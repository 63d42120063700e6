namespace selmelia.Contracts.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Null for null or "".
        /// </summary>
        public static string NullWhenEmpty(this string value) => string.IsNullOrEmpty(value) ? null : value;

        /// <summary>
        /// Also null for "n/a", the text sent to the API for empty fields.
        /// </summary>
        public static string NullWhenEmptyOrNa(this string value) => value == "n/a" ? null : value.NullWhenEmpty();
    }
}
