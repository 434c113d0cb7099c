/*
 * Routes directory-existence checks to a per-OS checker chosen once at type initialization. It
 * also holds the set of full paths already found to exist, which both checkers read and add to.
 */
using System.IO;
using Kim.Extension;
using System.Runtime.InteropServices;

namespace Files.Core.Dir
{
    public class CheckDirectory
    {
        internal static ConcurrentHashSet<string> _directoryExist = new ConcurrentHashSet<string>();
        static bool isLinux = RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
        static ICheckDirectory check;

        static CheckDirectory() {
            // Linux gets the Linux checker, and every other platform, macOS included, gets the
            // Windows one.
            check = !isLinux ? (ICheckDirectory)new CheckDirectoryWin() : new CheckDirectoryLinux();
        }

        public static string CheckExistDirectory(DirectoryInfo di, bool create = true)
        {
            return check.CheckExistDirectory(di, create);
        }

        public static string CheckExistDirectory(string di, bool create = true)
        {
            return CheckExistDirectory(new DirectoryInfo(di), create);
        }
    }
}
