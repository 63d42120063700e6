/*
 * A make and its models; each model row points back through MakeId.
 */
using System.Collections.Generic;
using selmelia.Data.Entities.Bases;

namespace selmelia.Data.Entities
{
    public class Make : BaseEntity
    {
        public string Name { get; set; }
        public List<Model> Models { get; set; }
    }
}
