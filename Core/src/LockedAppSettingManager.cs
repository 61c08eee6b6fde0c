/*
 * Lets fixed values override application settings. A static list of LockedAppSetting entries pairs
 * a setting key with a forced value. ParseAppSettings walks the public writable instance fields of
 * a DLL_Settings object and replaces each field whose name equals a locked key.
 */
using System.Collections.Generic;
using APICommon.Common;
using System.Reflection;

namespace Core
{
    public class LockedAppSetting
    {
        public readonly string Key;
        public readonly string Type;
        public readonly object FixedValue;

        public LockedAppSetting(string key, string type, object fixedValue)
        {
            Key = key;
            Type = type;
            FixedValue = fixedValue;
        }
    }

    public static class LockedAppSettingManager
    {
        /// <summary>
        /// Shared by every caller in the process; SetLockedSettings swaps the whole list.
        /// </summary>
        private static List<LockedAppSetting> _lockedAppSettings = new List<LockedAppSetting>();

        public static void SetLockedSettings(List<LockedAppSetting> lockedAppSettings)
        {
            // Stores the caller's list itself, so ClearLockedSetting later removes entries from
            // that same list.
            _lockedAppSettings = lockedAppSettings;
        }

        public static void ClearLockedSetting(string key)
        {
            // Iterates a copy so that removing from the list inside the loop is allowed; every
            // entry with the key is removed.
            foreach (var lockedSetting in _lockedAppSettings.ToArray())
            {
                if (lockedSetting.Key.Equals(key))
                {
                    _lockedAppSettings.Remove(lockedSetting);
                }
            }
        }

        /// <summary>
        /// Parses application settings and over-writes any with the settings stored in _lockedAppSettings
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public static DLL_Settings ParseAppSettings(DLL_Settings settings)
        {
            foreach (var info in settings.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Readonly fields are left alone; only public instance fields are considered, not
                // properties.
                if (info != null && info.IsInitOnly == false)
                {
                    // A fixed value whose type does not fit the field makes SetValue throw.
                    info.SetValue(settings, GetAppSetting(info.Name, info.GetValue(settings)));
                }
            }

            return settings;
        }

        /// <summary>
        /// Gets the appropriate app setting from _lockedAppSettings if specified
        /// Otherwise, returns the passed in setting.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        public static object GetAppSetting(string key, object setting)
        {
            foreach (var lockedAppSetting in _lockedAppSettings)
            {
                // Keys match field names case-sensitively; when keys are duplicated, the first
                // entry wins.
                if (lockedAppSetting.Key.Equals(key))
                {
                    return lockedAppSetting.FixedValue;
                }
            }

            return setting;
        }
    }
}
