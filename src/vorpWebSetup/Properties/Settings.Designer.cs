using System.CodeDom.Compiler;
using System.Configuration;

namespace vorpWebSetup.Properties
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.6.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default
        {
            get
            {
                Settings settings = defaultInstance;
                return settings;
            }
        }

        private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());
    }
}
