/*
 * Describes one alert button: its label, style and the result returned when it is chosen. The
 * generic class holds these values, and the static class offers ready-made bool buttons labelled
 * from localized resource strings. CancelAction and AskAgain default to false and every other
 * helper to true, so callers needing a false result, as CreateYesNoAlert does for No, pass it
 * explicitly.
 */
namespace selmelia.Core.Alerts
{
    public class AlertAction<TResult>
    {
        public string Title { get; set; }

        public AlertActionStyle Style { get; set; }

        public TResult Result { get; set; }

        public AlertAction(string title, AlertActionStyle style, TResult result = default(TResult))
        {
            Title = title;
            Style = style;
            Result = result;
        }

        /// <summary>
        /// Leaves Title null, Style at Default and Result at default(TResult).
        /// </summary>
        public AlertAction()
        {
        }

        /// <summary>
        /// Uses the cancel style and default(TResult) unless a result is given, for example null
        /// for a string result.
        /// </summary>
        public static AlertAction<TResult> CancelAction(TResult result = default(TResult))
        {
            return new AlertAction<TResult>(Resources.Strings.AlertCancel, AlertActionStyle.Cancel, result);
        }
    }

    public static class AlertAction
    {
        public static AlertAction<bool> YesAction(bool result = true)
        {
            return new AlertAction<bool>(Resources.Strings.AlertYes, AlertActionStyle.Default, result);
        }

        public static AlertAction<bool> NoAction(bool result = true)
        {
            return new AlertAction<bool>(Resources.Strings.AlertNo, AlertActionStyle.Cancel, result);
        }

        public static AlertAction<bool> OkAction(bool result = true)
        {
            return new AlertAction<bool>(Resources.Strings.AlertOK, AlertActionStyle.Default, result);
        }

        public static AlertAction<bool> SaveAction(bool result = true)
        {
            return new AlertAction<bool>(Resources.Strings.AlertSave, AlertActionStyle.Default, result);
        }

        public static AlertAction<bool> CreateAction(bool result = true)
        {
            return new AlertAction<bool>(Resources.Strings.AlertCreate, AlertActionStyle.Default, result);
        }

        public static AlertAction<bool> CancelAction(bool result = false)
        {
            return new AlertAction<bool>(Resources.Strings.AlertCancel, AlertActionStyle.Cancel, result);
        }

        /// <summary>
        /// The only helper that uses the Destructive style.
        /// </summary>
        public static AlertAction<bool> DeleteAction(bool result = true)
        {
            return new AlertAction<bool>(Resources.Strings.AlertDelete, AlertActionStyle.Destructive, result);
        }

        /// <summary>
        /// Pairs with DenyPermission: this yields false and that yields true, and both use the
        /// Default style rather than Cancel.
        /// </summary>
        public static AlertAction<bool> AskAgain(bool result = false)
        {
            return new AlertAction<bool>(Resources.Strings.PermissionDialogOk, AlertActionStyle.Default, result);
        }

        public static AlertAction<bool> DenyPermission(bool result = true)
        {
            return new AlertAction<bool>(Resources.Strings.PermissionDialogDeny, AlertActionStyle.Default, result);
        }
    }
}
