using System;
using System.IO;

namespace LORVIVIO.Platform
{
    /// <summary>
    /// Whether a platform's SDK tools are installed on this machine, judged by the folders their
    /// installs leave behind.
    /// </summary>
    public static class PlatformSDK
    {
        public static bool IsOrbisTargetManagerServerInstalled()
        {
            return IsInstalled("SCE_ROOT_DIR", "ORBIS", "Tools", "Target Manager Server");
        }

        public static bool IsProsperoTargetManagerServerInstalled()
        {
            return IsInstalled("SCE_ROOT_DIR", "Prospero", "Tools", "Target Manager Server");
        }

        public static bool IsDurangoConsoleManagerInstalled()
        {
            return IsInstalled("DurangoXDK", "bin");
        }

        /// <summary>
        /// True when the environment variable names a folder that holds the given sub folder.
        /// </summary>
        private static bool IsInstalled(string rootVariable, params string[] subFolders)
        {
            string root = Environment.GetEnvironmentVariable(rootVariable);
            if (String.IsNullOrEmpty(root))
            {
                return false;
            }

            string[] parts = new string[subFolders.Length + 1];
            parts[0] = root;
            subFolders.CopyTo(parts, 1);
            return Directory.Exists(Path.Combine(parts));
        }
    }
}
