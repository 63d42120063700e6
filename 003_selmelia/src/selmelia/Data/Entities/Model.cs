/*
 * A model's name; its link to a make is MakeId.
 */
using selmelia.Data.Entities.Bases;

namespace selmelia.Data.Entities
{
    public class Model : BaseEntity
    {
        public string Name { get; set; }
    }
}
