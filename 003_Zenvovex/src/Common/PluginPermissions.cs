namespace Zenvovex.Common
{
    /// <summary>
    /// Permissions issued by the server at plugin login; both stay false until a login sets them.
    /// </summary>
    internal class PluginPermissions
    {
        public bool CanEditUserSettings { get; set; }
        public bool CanEditBranding { get; set; }
    }
}
