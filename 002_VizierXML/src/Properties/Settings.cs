/*
 * Holds the program's per-user options as typed properties over the string-keyed store of
 * ApplicationSettingsBase. The print flags default to true. The export, map and JPEG flags default
 * to false, the two map numbers to zero, and the two strings to their empty default text. Every
 * property reads and writes the base indexer under its own name. Changes persist only when Save is
 * called on Default, which all code shares.
 */
using System.Configuration;

namespace Vizier_XML.Properties
{
    /// <summary>
    /// The user's settings, kept per user and saved by Save.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so its indexer can be used from several threads. It
        /// returns SettingsBase, hence the cast back to Settings.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// UserScopedSetting makes the value writable and stored per user. When no saved value
        /// exists, the DefaultSettingValue text is converted to the property type, giving true
        /// here.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UpdateSettings
        {
            // The key must match the property name, because the indexer looks up the setting by
            // that name. A mismatch throws SettingsPropertyNotFoundException on every read or
            // write.
            get { return (bool)this["UpdateSettings"]; }
            set { this["UpdateSettings"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool PrintRecordedSpeed
        {
            get { return (bool)this["PrintRecordedSpeed"]; }
            set { this["PrintRecordedSpeed"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool PrintAllowedSpeed
        {
            get { return (bool)this["PrintAllowedSpeed"]; }
            set { this["PrintAllowedSpeed"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool PrintPatrolSpeed
        {
            get { return (bool)this["PrintPatrolSpeed"]; }
            set { this["PrintPatrolSpeed"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool PrintProgressivePhoto
        {
            get { return (bool)this["PrintProgressivePhoto"]; }
            set { this["PrintProgressivePhoto"] = value; }
        }

        /// <summary>
        /// From here on, the flags default to false, unlike the print flags above, so a fresh
        /// profile starts with them off.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ExportGPS
        {
            get { return (bool)this["ExportGPS"]; }
            set { this["ExportGPS"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ExportJPEG
        {
            get { return (bool)this["ExportJPEG"]; }
            set { this["ExportJPEG"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ExportAgent
        {
            get { return (bool)this["ExportAgent"]; }
            set { this["ExportAgent"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ExportSingleZip
        {
            get { return (bool)this["ExportSingleZip"]; }
            set { this["ExportSingleZip"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool NoExportXML
        {
            get { return (bool)this["NoExportXML"]; }
            set { this["NoExportXML"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool NoJpegCoords
        {
            get { return (bool)this["NoJpegCoords"]; }
            set { this["NoJpegCoords"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowJPegComment
        {
            get { return (bool)this["ShowJPegComment"]; }
            set { this["ShowJPegComment"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UseMapCache
        {
            get { return (bool)this["UseMapCache"]; }
            set { this["UseMapCache"] = value; }
        }

        /// <summary>
        /// The cast unboxes, so the stored value must be exactly an int. The default text "0" is
        /// converted to one when nothing is saved.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int MapKind
        {
            get { return (int)this["MapKind"]; }
            set { this["MapKind"] = value; }
        }

        /// <summary>
        /// Like MapKind, this starts at zero until the user saves another value.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int MapCache
        {
            get { return (int)this["MapCache"]; }
            set { this["MapCache"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string MapCacheFolder
        {
            get { return (string)this["MapCacheFolder"]; }
            set { this["MapCacheFolder"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Licence
        {
            get { return (string)this["Licence"]; }
            set { this["Licence"] = value; }
        }
    }
}
