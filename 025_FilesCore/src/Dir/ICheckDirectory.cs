/*
 * Contract the per-OS directory checkers implement, including the access-denied event.
 */
using System;
using System.IO;

namespace Files.Core.Dir
{
    interface ICheckDirectory
    {
        event Func<DirectoryInfo, bool> UnauthorizedAccess;
        string CheckExistDirectory(DirectoryInfo di, bool create);
    }
}
