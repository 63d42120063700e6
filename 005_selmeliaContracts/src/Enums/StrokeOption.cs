using System.ComponentModel.DataAnnotations;

namespace selmelia.Contracts.Enums
{
    /// <summary>
    /// Engine stroke count; the value is the number of strokes (the rpm formula multiplies by it).
    /// </summary>
    public enum StrokeOption
    {
        [Display(Name = "StrokeOptionTwo")]
        Two = 2,
        [Display(Name = "StrokeOptionFour")]
        Four = 4
    }
}
