using System;
using System.Reflection;

namespace DBRestore
{
    /// <summary>
    /// Points the application's configuration at another file, so settings that ConfigurationManager
    /// reads afterwards come from it. It is called before anything reads the configuration.
    /// </summary>
    public static class AppConfig
    {
        public static void Change(string path)
        {
            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", path);

            // Mono reads the file named in the domain's own setup, not in the copy that
            // SetupInformation returns.
            PropertyInfo setup = typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance);
            if (setup != null)
                ((AppDomainSetup)setup.GetValue(AppDomain.CurrentDomain, null)).ConfigurationFile = path;
        }
    }
}
