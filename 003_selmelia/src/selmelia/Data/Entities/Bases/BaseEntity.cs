/*
 * Base classes that give entities an integer Id key and CreatedAt/UpdatedAt times; BaseSyncEntity
 * adds a nullable ApiId and a nullable DeletedAt.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace selmelia.Data.Entities.Bases
{
    public class BaseEntity
    {
        [Key]
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
    }

    public class BaseSyncEntity : BaseEntity
    {
        public int? ApiId { get; set; }
        public DateTime? DeletedAt { get; set; }
    }
}
