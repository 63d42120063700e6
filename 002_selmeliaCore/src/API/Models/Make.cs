/*
 * Describes a vehicle make by its name and its list of models.
 */
using System.Collections.Generic;

namespace selmelia.Core.API.Models
{
    public class Make
    {
        public string Name { get; set; }

        public List<Model> Models { get; set; }
    }
}
