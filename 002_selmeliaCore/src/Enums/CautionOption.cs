/*
 * Says whether a value is too high or too low, each with a display resource name.
 */
using System.ComponentModel.DataAnnotations;

namespace selmelia.Core.Enums
{
    public enum CautionOption
    {
        [Display(Name = "CautionAlertValueTooHigh")]
        TooHigh = 0,
        [Display(Name = "CautionAlertValueTooLow")]
        TooLow = 1
    }
}
