using System;

namespace selmelia.Core.Model.Vehicle
{
    /// <summary>
    /// A vehicle model. MakeId links it to the Make with the matching Id.
    /// </summary>
    public class Model
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name.        
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the make id.        
        /// </summary>
        public Guid MakeId { get; set; }
    }
}
