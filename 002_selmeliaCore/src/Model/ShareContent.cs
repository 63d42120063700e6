using System.IO;
using PCLStorage;

namespace selmelia.Core.Model
{
    /// <summary>
    /// Share content.
    /// </summary>
    public class ShareContent
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the mime.
        /// </summary>
        /// <value>The type of the mime.</value>
        public string MimeType { get; set; }

        /// <summary>
        /// Gets or sets the file.
        /// </summary>
        /// <value>The file.</value>
        public IFile File { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:selmelia.Core.Model.ShareContent"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="mimeType">Mime type.</param>
        /// <param name="file">File.</param>
        public ShareContent(string name, string mimeType, IFile file)
        {
            // The values are stored as given, with no check for null or for the file's existence.
            Name = name;
            MimeType = mimeType;
            File = file;
        }
    }
}
