using System;

namespace selmelia.Core.Model.Vehicle
{
    /// <summary>
    /// A vehicle make, identified by a Guid.
    /// </summary>
    public class Make
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name.        
        /// </summary>
        public string Name { get; set; }
    }
}
