namespace torneTec.Common.Configuration
{
    /// <summary>
    /// Reads the same kind of settings file as ReadSettings, in the accessor's
    /// CommonGlobalSettingsPath.
    /// </summary>
    internal class ReadSettingsGlobal : ReadSettings, IReadSettingsGlobal
    {
        public ReadSettingsGlobal(EnvironmentAccessor environmentAccessor) : base(environmentAccessor, environmentAccessor.CommonGlobalSettingsPath)
        {
        }
    }
}
