using System.ComponentModel;

namespace Evvonex.Common
{
    /// <summary>
    /// Process-wide services shared by the localization classes.
    /// </summary>
    public static class CommonContext
    {
        private static readonly ResourceService _resourceService = new ResourceService();

        /// <summary>
        /// True while a designer hosts the component, as told by the license manager's usage mode.
        /// </summary>
        public static bool IsDesignTime
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }

        /// <summary>
        /// The one resource service of the process.
        /// </summary>
        public static ResourceService ResourceService
        {
            get { return _resourceService; }
        }
    }
}
