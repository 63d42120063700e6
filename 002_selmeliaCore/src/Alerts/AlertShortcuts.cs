/*
 * Offers a non-generic entry point with common bool alerts built on the generic Alert factories.
 * Info and error alerts fill a null title from resource strings and keep the default single Ok
 * button, whose result is false. Each two-button alert lists a false-result action first and a
 * true-result action second.
 */
namespace selmelia.Core.Alerts
{

    public static class Alert
    {
        /// <summary>
        /// Forwards unchanged to Alert&lt;bool&gt;.CreateNotification.
        /// </summary>
        public static Alert<bool> CreateNotification(
            string message,
            AlertAction<bool> action = null)
        {
            return Alert<bool>.CreateNotification(message, action);
        }

        /// <summary>
        /// Only a null title is replaced by the resource string; an empty title is kept as is.
        /// </summary>
        public static Alert<bool> CreateInfoAlert(string title, string message)
        {
            return Alert<bool>.CreateAlert(
                title: title ?? Resources.Strings.SelmeliaOne,
                message: message);
        }

        public static Alert<bool> CreateErrorAlert(string title, string message)
        {
            return Alert<bool>.CreateAlert(
                title: title ?? Resources.Strings.SelmeliaOneError,
                message: message);
        }

        /// <summary>
        /// Choosing No returns false and Yes returns true; a null title reaches CreateAlert and
        /// becomes an empty string.
        /// </summary>
        public static Alert<bool> CreateYesNoAlert(string title, string message)
        {
            return Alert<bool>.CreateAlert(
                title: title,
                message: message,
                actions: new System.Collections.Generic.List<AlertAction<bool>>()
                {
                    AlertAction.NoAction(false), AlertAction.YesAction(true)
                });
        }

        public static Alert<bool> CreateDeleteAlert(string title, string message)
        {
            return Alert<bool>.CreateAlert(
                title: title,
                message: message,
                actions: new System.Collections.Generic.List<AlertAction<bool>>()
                {
                    AlertAction.CancelAction(false), AlertAction.DeleteAction(true)
                });
        }

        /// <summary>
        /// A true result comes from DenyPermission and false from AskAgain, so callers test for
        /// true to detect the deny choice.
        /// </summary>
        public static Alert<bool> CreatePermissionAlert(string title, string message)
        {
            return Alert<bool>.CreateAlert(
                title: title,
                message: message,
                actions: new System.Collections.Generic.List<AlertAction<bool>>()
                {
                    AlertAction.AskAgain(false), AlertAction.DenyPermission(true)
                });
        }
    }
}
