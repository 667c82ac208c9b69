namespace HomeMedia_Main.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool BUILT_IN_REGEX
        {
            get { return ((bool)(this["BUILT_IN_REGEX"])); }
            set { this["BUILT_IN_REGEX"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection EPISODE_REGEX
        {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["EPISODE_REGEX"])); }
            set { this["EPISODE_REGEX"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool FOLDER_IS_MOVIETITLE
        {
            get { return ((bool)(this["FOLDER_IS_MOVIETITLE"])); }
            set { this["FOLDER_IS_MOVIETITLE"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DEFAULT_LANGUAGE_ID
        {
            get { return ((int)(this["DEFAULT_LANGUAGE_ID"])); }
            set { this["DEFAULT_LANGUAGE_ID"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("400")]
        public int THUMB_POSTER_HEIGHT
        {
            get { return ((int)(this["THUMB_POSTER_HEIGHT"])); }
            set { this["THUMB_POSTER_HEIGHT"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("758")]
        public int THUMB_BANNER_WIDTH
        {
            get { return ((int)(this["THUMB_BANNER_WIDTH"])); }
            set { this["THUMB_BANNER_WIDTH"] = value; }
        }
    }
}
