/*
 * Builds alert descriptions that an alert service shows and resolves to a typed result. The
 * private constructor forces creation through three factories, one per style: CreateAlert,
 * CreateNotification and CreateSheet. Every factory sets Inputs to a list, so it is never null,
 * while Actions is filled differently by each.
 */
using System.Collections.Generic;

namespace selmelia.Core.Alerts
{
    public class Alert<TResult> : Contracts.IAlert
    {
        public string Title { get; private set; }

        public string Message { get; private set; }

        public AlertStyle Style { get; private set; }

        public List<AlertAction<TResult>> Actions { get; private set; }

        public List<AlertInput> Inputs { get; private set; }

        private Alert()
        {
        }

        public static Alert<TResult> CreateAlert(
            string title,
            string message,
            List<AlertInput> inputs = null, // set null, if no any input
            List<AlertAction<TResult>> actions = null) // set null, if use the Ok Button
        {
            // Title becomes empty when null, but Message is kept as given; a null actions list
            // becomes one Ok button whose result is default(TResult), for example false for bool
            // or null for a reference type.
            var alert = new Alert<TResult>
            {
                Title = title ?? string.Empty,
                Style = AlertStyle.Alert,
                Message = message,
                Inputs = inputs ?? new List<AlertInput>(),
                Actions = actions ?? new List<AlertAction<TResult>>()
                {
                    new AlertAction<TResult>("Ok", AlertActionStyle.Default, default(TResult))
                }
            };
            return alert;
        }

        /// <summary>
        /// Static on the generic type yet always returns Alert&lt;bool&gt;; without an action it
        /// adds one untitled action whose result is false.
        /// </summary>
        public static Alert<bool> CreateNotification(
            string message,
            AlertAction<bool> action = null)
        {
            var alert = new Alert<bool>()
            {
                Title = null,
                Message = message,
                Style = AlertStyle.Notification,
                Inputs = new List<AlertInput>(),
                Actions = new List<AlertAction<bool>>()
                {
                    action ?? new AlertAction<bool>(null, AlertActionStyle.Default, false)
                }
            };
            return alert;
        }

        /// <summary>
        /// Actions and Title are stored as passed, so a null actions argument leaves Actions null
        /// here.
        /// </summary>
        public static Alert<TResult> CreateSheet(string title, string message, List<AlertAction<TResult>> actions)
        {
            var alert = new Alert<TResult>()
            {
                Title = title,
                Message = message,
                Style = AlertStyle.Sheet,
                Inputs = new List<AlertInput>(),
                Actions = actions
            };
            return alert;
        }
    }
}
