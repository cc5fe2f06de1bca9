using evdaro.Competition;
using evdaro.Settings;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace QuariRex.Communication
{
    /// <summary>
    /// Softwarecountdown configuration.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableConverter<SoftwareCountdownSettings>))]
    public class SoftwareCountdownSettings
    {
        /// <summary>
        /// Indicates wheter the software countdown is enabled.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Software counter type;
        /// </summary>
        public SoftwareModes Mode { get; set; }

        /// <summary>
        /// Number of seconds before the start from which the start cadence begins.
        /// </summary>
        public int StartCadenceBeforeStartSeconds { get; set; } = 3;

        /// <summary>
        /// Length of the horn signal before starting.
        /// </summary>
        public Time HornDurationPreStart { get; set; } = Time.FromSeconds(0.5f);

        /// <summary>
        /// Length of the horn signal on start.
        /// </summary>
        public Time HornDurationStart { get; set; } = Time.FromSeconds(1f);

        /// <summary>
        /// Length of the relay pulse.
        /// </summary>
        public Time RelaisDuration { get; set; } = Time.FromSeconds(1f);

        /// <summary>
        /// Delay between the start and the end of the countdown.
        /// </summary>
        public Time DelayAfterStart { get; set; } = Time.FromSeconds(3);

        /// <summary>
        /// Number of seconds before the start at which the relay is switched.
        /// </summary>
        public int ImpulseOutBeforeStartSeconds { get; set; } = 5;

        /// <summary>
        /// Indicates if the software timer should automatically create a new start.
        /// </summary>
        public bool StartNewCountdownAutomatically { get; set; } = true;

        /// <summary>
        /// Returns the enabled state as text.
        /// </summary>
        public override string ToString()
        {
            // Falls back to an empty string when the localized text is missing, so ToString never
            // returns null and the property grid always has a summary to show.
            return (Enabled ? Localization.Strings.Enabled : Localization.Strings.Disabled) ?? "";
        }
    }
}
