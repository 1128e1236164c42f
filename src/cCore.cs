using System;
using System.Reflection;
using System.Security.Principal;

namespace velnoTro
{
    /// <summary>
    /// Holds what the program's parts share: the version, the executable, the start folder and the main window.
    /// </summary>
    static class cCore
    {
        public static String currentVersion;
        public static Assembly thisExe;
        public static String current_directory;
        public static FormMain formMain;

        /// <summary>
        /// Tells whether the current Windows identity is in the Administrator role.
        /// </summary>
        public static bool IsRunningAsAdministrator()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
