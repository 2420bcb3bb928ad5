/*
 * Starts the application and holds shared helpers. Main builds a registry path per major version,
 * migrates user settings once when UpdateSettings is set, shows a splash image and runs MainFrame,
 * whose OnLoad hides the splash. The registry readers fall back to their default on a missing key
 * or any error, while WriteRegistry lets errors through. ValidYuv turns the stored licence into a
 * list of entries by decrypting it with an embedded public key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace Vizier_XML
{
    static class Program
    {
        public static String RegistryKeyNameMajorVersion;
        /// <summary>
        /// Punto di ingresso principale dell'applicazione.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The path ends in "v" plus the assembly's major version, e.g. "v3" for 3.x, so each
            // major version keeps its own registry values.
            RegistryKeyNameMajorVersion = string.Format("Software\\AID\\Vizier XML\\v{0}", Assembly.GetExecutingAssembly().GetName().Version.Major);

            if (Properties.Settings.Default.UpdateSettings)
            {
                // Upgrade brings in the settings saved by the previous version; clearing the flag
                // and saving makes this happen only once.
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.UpdateSettings = false;
                Properties.Settings.Default.Save();
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Shown before the form exists; MainFrame.OnLoad queues the call that hides it.
            DevExpress.XtraSplashScreen.SplashScreenManager.ShowImage(Vizier_XML.Properties.Resources.splash_vizier, true, false);


            Application.Run(new MainFrame());
        }

        /// <summary>
        /// Reads attribute T from this assembly and returns what the selector makes of it; when the
        /// attribute is absent, the selector receives null.
        /// </summary>
        static public string GetAssemblyAttribute<T>(Func<T, string> value) where T : Attribute
        {
            T attribute = (T)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(T));
            return value.Invoke(attribute);
        }

        public static void WriteRegistry(string name, object value)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyNameMajorVersion, true);


            if (key == null)
            {
                // Creates the key when this major version has none yet.
                key = Registry.CurrentUser.CreateSubKey(RegistryKeyNameMajorVersion);
            }

            if (key != null)
            {
                key.SetValue(name, value);
                key.Close();
            }
        }

        /// <summary>
        /// A missing key or value, or any error, yields defaultValue, but a value of another kind,
        /// such as a DWORD, becomes null through the "as string" cast.
        /// </summary>
        public static string ReadRegistryString(string name, string defaultValue = null)
        {
            string result = defaultValue;
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyNameMajorVersion, false))
                {
                    if (key != null)
                    {
                        result = key.GetValue(name, defaultValue) as string;
                        key.Close();
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        public static bool ReadRegistryBool(string name, bool defaultValue = false)
        {
            bool result = defaultValue;
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyNameMajorVersion, false))
                {
                    if (key != null)
                    {
                        // Convert.ToBoolean maps a DWORD 0 to false and any other number to true,
                        // and parses strings such as "True"; a value it cannot convert throws and
                        // the default is kept.
                        result = Convert.ToBoolean(key.GetValue(name, defaultValue));
                        key.Close();
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        public static int ReadRegistryInt(string name, int defaultValue = 0)
        {
            int result = defaultValue;
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyNameMajorVersion, false))
                {
                    if (key != null)
                    {
                        // A value that cannot be converted or does not fit in an int throws, and
                        // the default is kept.
                        result = Convert.ToInt32(key.GetValue(name, defaultValue));
                        key.Close();
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        public static String GetResourceTextFile(string filename)
        {
            string result = string.Empty;

            // Resource names carry the namespace prefix: "PublicKey.xml" is looked up as
            // "Vizier_XML.PublicKey.xml"; a missing resource gives a null stream, which
            // StreamReader rejects with an exception.
            using (Stream stream = Assembly.GetExecutingAssembly().
            GetManifestResourceStream("Vizier_XML." + filename))
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    result = sr.ReadToEnd();
                }
            }

            return result;
        }

        public static bool IsWindowsXP
        {
            get
            {
                if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT)
                {
                    // Vista: 6.00  XP: 5.02  2000: 5.00
                    if (System.Environment.OSVersion.Version.Major > 5)
                    {
                        return false;
                    }
                    else if ((System.Environment.OSVersion.Version.Major == 5) && (System.Environment.OSVersion.Version.Minor >= 2))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Returns an empty list when there is no licence, the key does not load, decryption fails
        /// or the text lacks the "VXML/" prefix; any exception is swallowed.
        /// </summary>
        public static List<String> ValidYuv()
        {
            List<String> yuv = new List<string>();
            try
            {
                String licence = Vizier_XML.Properties.Settings.Default.Licence;
                if (!String.IsNullOrEmpty(licence))
                {
                    RSAEncryption r = new RSAEncryption();
                    r.LoadPublicFromXmlString(GetResourceTextFile("PublicKey.xml"));
                    if (r.IsPublicKeyLoaded)
                    {
                        byte[] buffer = Convert.FromBase64String(licence);
                        byte[] orig = null;
                        orig = r.PublicDecryption(buffer);
                        String tmp = System.Text.Encoding.UTF8.GetString(orig);
                        if (tmp.StartsWith("VXML/"))
                        {
                            // After the five-character prefix is dropped, the rest is split on
                            // '/': "VXML/a/b" gives "a" and "b", while "VXML/" alone gives one
                            // empty entry.
                            tmp = tmp.Substring(5);
                            String[] yuvString = tmp.Split('/');
                            foreach (String s in yuvString)
                            {
                                yuv.Add(s);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return yuv;
        }
    }
}
