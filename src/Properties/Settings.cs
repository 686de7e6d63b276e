using System.Configuration;

namespace ObleDex.Properties
{
    /// <summary>
    /// Editor settings, kept per user between runs.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Snap step in display pixels.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("10")]
        public int GridSize
        {
            get { return (int)this["GridSize"]; }
            set { this["GridSize"] = value; }
        }

        /// <summary>
        /// Seconds between two automatic backups of the project.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("30")]
        public int AutomaticBackupDelay
        {
            get { return (int)this["AutomaticBackupDelay"]; }
            set { this["AutomaticBackupDelay"] = value; }
        }

        /// <summary>
        /// Colour name of the editor's canvas: Black, Gray or White.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Black")]
        public string DefaultBackgroundColor
        {
            get { return (string)this["DefaultBackgroundColor"]; }
            set { this["DefaultBackgroundColor"] = value; }
        }
    }
}
