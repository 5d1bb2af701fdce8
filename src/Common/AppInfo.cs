using System;
using System.Globalization;
using System.Reflection;
using System.Threading;

namespace Mars.Common
{
    public static class AppInfo
    {
        public static readonly string ProductName = typeof(AppInfo).Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;

        public static readonly Version Version = typeof(AppInfo).Assembly.GetName().Version;
    }

    public static class Languages
    {
        /// <summary>
        /// Gives the calling worker thread the UI culture that the program's own thread starts with.
        /// </summary>
        public static void AdjustCurrentThreadCulture()
        {
            Thread.CurrentThread.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture ?? CultureInfo.InstalledUICulture;
        }
    }
}
