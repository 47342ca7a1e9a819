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
                return defaultInstance;
            }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("PTgp/W7ndBaZMGhwlos7vc/BY0Ius9NIqb66xbcE4Y2XJhzwmEqCK5UwYGEBE")]
        public string DownloadUser
        {
            get
            {
                return (string)this["DownloadUser"];
            }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("Bf6SqBZhTeoCIfhJBN6XHcbyzKoapQhXoCtCJD/wM33ziukGvDpw5tNOocKKFwoUHAkbUFY")]
        public string DownloadPassword
        {
            get
            {
                return (string)this["DownloadPassword"];
            }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("QYeGEY44uzXeZZuxtKHBsGCRQPbg4AERUFBghTEFVGVlpbU0smCxUXHEtFDAo")]
        public string DownloadUrl
        {
            get
            {
                return (string)this["DownloadUrl"];
            }
        }

        private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());
    }
}
