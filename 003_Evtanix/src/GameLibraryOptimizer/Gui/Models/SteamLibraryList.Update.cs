using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    partial class SteamLibraryList
    {
        /// <summary>
        /// Makes the list match the Steam folder and the libraries that libraryfolders.vdf names:
        /// a library no longer named is dropped with its games, a new one is opened on its drive.
        /// A library on a drive that is not listed (removable, network, system) is left out.
        /// </summary>
        private void UpdateList()
        {
            var paths = new List<string>();
            foreach (string path in new[] { _mainLibraryPath }.Concat(GetLibraryPathsFromFile()))
            {
                if (string.IsNullOrEmpty(path))
                    continue;
                string fullPath = Path.GetFullPath(path);
                if (!paths.Any(x => AppUtils.PathEquals(x, fullPath)))
                    paths.Add(fullPath);
            }

            foreach (SteamLibrary library in this.Where(x => !paths.Any(path => AppUtils.PathEquals(path, x.Path))).ToArray())
            {
                Remove(library);
                library.Drive.Libraries.Remove(library);
                foreach (SteamApplication application in library.Applications.ToArray())
                    _applicationList.DeleteApplication(library.Path, application.Id);
                Logger.Debug("library unregistered: type=steam, path='{0}'", library.Path);
                library.Dispose();
            }

            foreach (string path in paths.Where(path => !this.Any(x => AppUtils.PathEquals(x.Path, path))))
            {
                Drive drive = _driveList.FirstOrDefault(x => AppUtils.PathEquals(x.Path, Path.GetPathRoot(path)));
                if (drive == null)
                {
                    Logger.Warn("library ignored: type=steam, path='{0}', reason='drive not managed'", path);
                    continue;
                }
                try
                {
                    var library = new SteamLibrary(_applicationList, drive, path);
                    drive.Libraries.Add(library);
                    Add(library);
                    Logger.Debug("library registered: type=steam, path='{0}', applications={1}", library.Path, library.Applications.Count);
                }
                catch (Exception ex)
                {
                    Logger.Warn("failed to register library: type=steam, path='{0}', error='{1}'", path, ex.Message);
                }
            }
        }
    }
}
