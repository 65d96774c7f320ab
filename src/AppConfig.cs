using System;
using System.Configuration;
using System.Reflection;

namespace DBRestore
{
    /// <summary>
    /// Points the application's configuration at another file, so settings that ConfigurationManager
    /// reads afterwards come from it.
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

            // ConfigurationManager keeps the configuration it has already read; dropping it makes
            // the next read open the new file. The first three are .NET Framework's, the last Mono's.
            Type manager = typeof(ConfigurationManager);
            SetField(manager, null, "s_initState", 0);
            SetField(manager, null, "s_configSystem", null);
            SetField(manager.Assembly.GetType("System.Configuration.ClientConfigPaths"), null, "s_current", null);
            FieldInfo monoSystem = manager.GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            if (monoSystem != null)
                SetField(monoSystem.GetValue(null).GetType(), monoSystem.GetValue(null), "cfg", null);
        }

        private static void SetField(Type type, object target, string name, object value)
        {
            FieldInfo field = type == null ? null : type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            if (field != null)
                field.SetValue(target, value);
        }
    }
}
