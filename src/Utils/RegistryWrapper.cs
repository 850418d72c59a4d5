/*
 * Reads and writes string values under one fixed subkey of HKEY_CURRENT_USER.
 */
using Microsoft.Win32;

namespace GalmeTor.PelmeVik.Utils
{
    public class RegistryWrapper
    {
        private const string Chiave = @"Software\GalmeTor\PelmeVik";

        /// <summary>
        /// A missing subkey or value reads as an empty string, so callers cannot tell it apart from
        /// a stored empty value.
        /// </summary>
        public string Read(string key)
        {
            using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(Chiave))
            {
                return regKey?.GetValue(key)?.ToString() ?? string.Empty;
            }
        }

        /// <summary>
        /// CreateSubKey opens the subkey, or creates it on the first write, and every value is
        /// stored as a string.
        /// </summary>
        public void Write(string key, string value)
        {
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(Chiave))
            {
                regKey.SetValue(key, value);
            }
        }
    }
}
