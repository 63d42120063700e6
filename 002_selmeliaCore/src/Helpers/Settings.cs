/*
 * Stores app preferences through the Plugin.Settings cross-platform store. Each property reads and
 * writes one key and falls back to a fixed default when the key is absent. Nullable settings
 * encode null as -1, so a stored -1 reads back as null. Enum settings are kept as their int
 * values. ClearAll removes every key, after which each getter returns its default.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Enums;
using System;
using System.Collections.Generic;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace selmelia.Core.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core
    /// solution or in any of your client applications. All settings are
    /// laid out the same exact way with getters and setters.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// The property is resolved on every access rather than cached, so each call uses whatever
        /// CrossSettings.Current returns at that moment.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        public static void ClearAll()
        {
            AppSettings.Clear();
        }

        /// <summary>
        /// Setting null stores -1, and reading -1 or a missing key returns null. Setting 5 stores 5
        /// and reads back 5, so a real id of -1 cannot be kept.
        /// </summary>
        public static int? CurrentVehicleId
        {
            get
            {
                int currentVehicleIdDefault = -1;
                var value = AppSettings.GetValueOrDefault("CurrentVehicleId", currentVehicleIdDefault);
                if (value == currentVehicleIdDefault)
                {
                    return null;
                }
                return value;
            }
            set
            {
                AppSettings.AddOrUpdateValue("CurrentVehicleId", value ?? -1);
            }
        }

        public static SensorTypeOption? SelectedSensorInBigCollection
        {
            // Like CurrentVehicleId, -1 is mapped back to null; an unset value comes back as
            // null.
            get => AppSettings.GetValueOrDefault("SelectedSensorInBigCollection", -1) is var v && v != -1 ? (SensorTypeOption)v : (SensorTypeOption?)null;
            // (int?)value turns the enum into its int and leaves null as null, which ?? then turns
            // into -1.
            set => AppSettings.AddOrUpdateValue("SelectedSensorInBigCollection", (int?)value ?? -1);
        }

        /// <summary>
        /// This uses the same -1 encoding as the big-collection setting, under a separate key.
        /// </summary>
        public static SensorTypeOption? SelectedSensorInSmallCollection
        {
            get => AppSettings.GetValueOrDefault("SelectedSensorInSmallCollection", -1) is var v && v != -1 ? (SensorTypeOption)v : (SensorTypeOption?)null;
            set => AppSettings.AddOrUpdateValue("SelectedSensorInSmallCollection", (int?)value ?? -1);
        }

        /// <summary>
        /// Kept as text and null when never set; this class does no parsing.
        /// </summary>
        public static string UiMinimumLoadingTime
        {
            get => AppSettings.GetValueOrDefault("UiMinimumLoadingTime", null);
            set => AppSettings.AddOrUpdateValue("UiMinimumLoadingTime", value);
        }

        /// <summary>
        /// Keys come from nameof, so renaming any of these properties changes its key, and values
        /// stored earlier are no longer read. Sound, Vibration, VisualWarning and PushWarning all
        /// default to true.
        /// </summary>
        public static bool Sound
        {
            get => AppSettings.GetValueOrDefault(nameof(Sound), true);
            set => AppSettings.AddOrUpdateValue(nameof(Sound), value);
        }

        public static bool Vibration
        {
            get => AppSettings.GetValueOrDefault(nameof(Vibration), true);
            set => AppSettings.AddOrUpdateValue(nameof(Vibration), value);
        }

        public static bool VisualWarning
        {
            get => AppSettings.GetValueOrDefault(nameof(VisualWarning), true);
            set => AppSettings.AddOrUpdateValue(nameof(VisualWarning), value);
        }

        public static bool PushWarning
        {
            get => AppSettings.GetValueOrDefault(nameof(PushWarning), true);
            set => AppSettings.AddOrUpdateValue(nameof(PushWarning), value);
        }

        public static UnitTypeOption Unit
        {
            // Defaults to SI when nothing is stored.
            get => (UnitTypeOption)AppSettings.GetValueOrDefault(nameof(Unit), (int)UnitTypeOption.SI);
            // Reading casts the stored int back without checking that it names a defined
            // UnitTypeOption member.
            set => AppSettings.AddOrUpdateValue(nameof(Unit), (int)value);
        }

        /// <summary>
        /// The position settings default to 0 when absent; no range is enforced here.
        /// </summary>
        public static int LiveInstruments12BigPosition
        {
            get => AppSettings.GetValueOrDefault(nameof(LiveInstruments12BigPosition), 0);
            set => AppSettings.AddOrUpdateValue(nameof(LiveInstruments12BigPosition), value);
        }


        public static int LiveInstruments12SmallPosition
        {
            get => AppSettings.GetValueOrDefault(nameof(LiveInstruments12SmallPosition), 0);
            set => AppSettings.AddOrUpdateValue(nameof(LiveInstruments12SmallPosition), value);
        }


        public static int LiveInstrumentsLandscapePosition
        {
            get => AppSettings.GetValueOrDefault(nameof(LiveInstrumentsLandscapePosition), 0);
            set => AppSettings.AddOrUpdateValue(nameof(LiveInstrumentsLandscapePosition), value);
        }

        public static int DiagramCurvePosition
        {
            get => AppSettings.GetValueOrDefault(nameof(DiagramCurvePosition), 0);
            set => AppSettings.AddOrUpdateValue(nameof(DiagramCurvePosition), value);
        }

        public static int DigitalLandscapePosition
        {
            get => AppSettings.GetValueOrDefault(nameof(DigitalLandscapePosition), 0);
            set => AppSettings.AddOrUpdateValue(nameof(DigitalLandscapePosition), value);
        }

        /// <summary>
        /// DateTime.MinValue is returned when nothing has been stored.
        /// </summary>
        public static DateTime LastSync
        {
            get => AppSettings.GetValueOrDefault(nameof(LastSync), DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(nameof(LastSync), value);
        }

        /// <summary>
        /// This defaults to null, while SelectedInAppSound defaults to an empty string, so checks
        /// for "unset" differ between the two.
        /// </summary>
        public static string SelectedNotificationSound
        {
            get => AppSettings.GetValueOrDefault(nameof(SelectedNotificationSound), null);
            set => AppSettings.AddOrUpdateValue(nameof(SelectedNotificationSound), value);
        }

        public static string SelectedInAppSound
        {
            get => AppSettings.GetValueOrDefault(nameof(SelectedInAppSound), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(SelectedInAppSound), value);
        }

        /// <summary>
        /// A plain int defaulting to 0; its values are not validated here.
        /// </summary>
        public static int LiveViewStyle
        {
            get => AppSettings.GetValueOrDefault(nameof(LiveViewStyle), 0);
            set => AppSettings.AddOrUpdateValue(nameof(LiveViewStyle), value);
        }
    }
}
