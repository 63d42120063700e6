/*
 * Converts between stored image file names and base64 data-URI strings. NameToBase64String reads
 * the named file from the folder built by GetFileSystemCurrentLocalStoragePathToFile and wraps it
 * in a data URI. Base64StringToName decodes a data URI into a new GUID-named .png file in that
 * folder and returns the name. IsBase64 lets NameToBase64String pass through values that are
 * already base64, and file read and write errors are caught and written to the console.
 */
using System;
using System.Linq;

namespace selmelia.Core.Extensions
{
    public static class StringBase64StringExtensions
    {
        #region Static Public Methodsling

        public static string NameToBase64String(this string path )
        {
            if (string.IsNullOrEmpty(path))
                return String.Empty;

            if (path.IsBase64())
                return path;
            
            try
            {
                byte[] photo = System.IO.File.ReadAllBytes(StringFileSystemCurrentLocalStoragePathExtension.GetFileSystemCurrentLocalStoragePathToFile(path));
                // The image type is the text after the last dot: "abc.jpg" gives
                // "data:image/jpg;base64,...", and a name without a dot uses the whole name.
                string filetype = path.Split('.')[path.Split('.').Length - 1];
                return "data:image/" + filetype + ";base64," + Convert.ToBase64String(photo);
            }
            catch (Exception exception)
            {
                // A missing or unreadable file yields an empty string.
                Console.WriteLine(exception);
                return String.Empty;
            }
        }

        public static string Base64StringToName( this string base64RawString)
        {
            if (string.IsNullOrEmpty(base64RawString))
                return String.Empty;

            // This exact value yields an empty name and writes no file.
            if (base64RawString.Equals("/vehicle-template.png"))
                return string.Empty;

            // Only the part after the first comma is decoded, so the input must look like
            // "data:image/png;base64,...". A string without a comma throws here, outside the try.
            byte[] photo = Convert
                .FromBase64String(base64RawString.Split(',')[1]);

            // Each call writes a new file. The name is a GUID plus ".png", 40 characters in all,
            // which is exactly the length GetFileSystemCurrentLocalStoragePathToFile keeps.
            string filename = Guid.NewGuid().ToString() + ".png";
            string filesystempath = StringFileSystemCurrentLocalStoragePathExtension.GetFileSystemCurrentLocalStoragePathToFile(filename);

            try
            {
                System.IO.File.WriteAllBytes(filesystempath, photo);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            // The name is returned even when the write failed.
            return filename;
        }

        public static bool IsBase64(this string base64String)
        {
            // Cheap structural checks come first: base64 text is a multiple of 4 characters with
            // no whitespace, so "abc" is rejected without decoding.
            if (string.IsNullOrEmpty(base64String) ||
                base64String.Length % 4 != 0 ||
                base64String.Contains(" ") ||
                base64String.Contains("\t") ||
                base64String.Contains("\r") ||
                base64String.Contains("\n"))
                return false;

            try
            {
                // The trial decode catches bad characters or padding that the structural checks
                // let through.
                Convert.FromBase64String(base64String);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
        #endregion

    }
}
