/*
 * Windows directory checker whose CheckExistDirectory logic matches the Linux checker, plus two
 * members that only throw PlatformNotSupportedException.
 */
using System;
using System.IO;

namespace Files.Core.Dir
{
	public class CheckDirectoryWin : ICheckDirectory
	{
		#region ICheckDirectory impl

		public event Func<DirectoryInfo, bool> UnauthorizedAccess = null;
		public string CheckExistDirectory(DirectoryInfo di, bool create = true)
		{
			if (string.IsNullOrEmpty(di.FullName))
			{
				return "";
			}
			if (CheckDirectory._directoryExist.Contains(di.FullName) && di.Exists)
			{
				return di.FullName;
			}
			if (di.Exists)
			{
				CheckDirectory._directoryExist.Add(di.FullName);
			}
			else
			{
				if (di.Parent == null)
				{
					return string.Empty;
				}
				// Ancestors are always processed with create true, so even when create is false
				// any missing parents get created and only di itself is left absent. The full name
				// is returned either way.
				this.CheckExistDirectory(di.Parent, true);
				if (create)
				{
                    try
                    {
                        di.Create();
                    }
                    catch (UnauthorizedAccessException) 
                    {
                        // When creation is denied, a subscribed UnauthorizedAccess handler decides
                        // whether to retry, and a retry that fails again returns an empty string.
                        if (UnauthorizedAccess != null && UnauthorizedAccess(di))
                        {
                            try
                            {
                                di.Create();
                            }
                            catch (Exception) 
                            {
                                return string.Empty;
                            }
                        }
                    }
                    di.Create();
				}
			}
            return di.FullName;
		}
		#endregion



        public void CreateLink(string onThisComputer, string networkPath)
        {
            throw new PlatformNotSupportedException();
        }

        public void RemoveNetworkDirectory(string lpPathName)
        {
            throw new PlatformNotSupportedException();
        }
    }
}
