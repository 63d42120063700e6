using System.ComponentModel.DataAnnotations;

namespace selmelia.Contracts.Enums
{
    /// <summary>
    /// Fuel of the engine; 0 is the default the API mapping falls back to.
    /// </summary>
    public enum CombustionOption
    {
        [Display(Name = "CombustionOptionPetrol")]
        Gasoline = 0,
        [Display(Name = "CombustionOptionDiesel")]
        Diesel = 1
    }
}
