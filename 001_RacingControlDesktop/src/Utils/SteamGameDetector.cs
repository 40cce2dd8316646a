/*
 * Lists the app IDs of Steam games installed for the current user. GetInstalledSteamAppIds finds
 * the Steam folder in the per-user registry and asks GetLibraryFolders for the libraries named in
 * libraryfolders.vdf. It then reads appid from each appmanifest_*.acf in each library's steamapps
 * folder. Errors are swallowed: a missing registry value or file yields an empty list, and an
 * unreadable manifest is skipped. IDs are returned as strings, unsorted and with duplicates kept.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Gameloop.Vdf;
using Gameloop.Vdf.Linq;
using System.Linq;

namespace RacingControl.Desktop.Utils
{
    public static class SteamGameDetector
    {
        public static List<string> GetInstalledSteamAppIds()
        {
            var appIds = new List<string>();
            // Registry.GetValue returns null when the key is absent, which leaves the list empty.
            var steamPath = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Valve\Steam", "SteamPath", null) as string;
            if (string.IsNullOrEmpty(steamPath))
                return appIds;

            foreach (var libraryFolder in GetLibraryFolders(steamPath))
            {
                string steamAppsPath = Path.Combine(libraryFolder, "steamapps");
                if (Directory.Exists(steamAppsPath))
                {
                    foreach (var acfFile in Directory.GetFiles(steamAppsPath, "appmanifest_*.acf"))
                    {
                        // The try covers one manifest at a time, so a bad file drops only its own
                        // ID.
                        try
                        {
                            // Gameloop.Vdf로 파싱 (반환값이 VProperty)
                            var vdfProp = VdfConvert.Deserialize(File.ReadAllText(acfFile));
                            var appId = vdfProp.Value["appid"]?.ToString();
                            if (!string.IsNullOrEmpty(appId))
                                appIds.Add(appId);
                        }
                        catch { }
                    }
                }
            }
            return appIds;
        }

        private static List<string> GetLibraryFolders(string steamPath)
        {
            var folders = new List<string>();
            var vdfFile = Path.Combine(steamPath, "steamapps", "libraryfolders.vdf");
            if (!File.Exists(vdfFile))
                return folders;

            // A parse failure anywhere returns the folders collected before it.
            try
            {
                var vdfProp = VdfConvert.Deserialize(File.ReadAllText(vdfFile));
                var rootObj = vdfProp.Value as VObject;
                if (rootObj != null)
                {
                    foreach (var prop in rootObj.Children().Cast<VProperty>())
                    {
                        // Only numerically keyed entries are libraries. Each one is either an
                        // object with a path field or, in the simpler layout, the path string
                        // itself.
                        if (int.TryParse(prop.Key, out _))
                        {
                            var folderProp = prop.Value as VObject;
                            var pathToken = folderProp?["path"];
                            if (pathToken != null)
                            {
                                var path = pathToken.ToString();
                                // Folders that no longer exist on disk are left out.
                                if (Directory.Exists(path))
                                    folders.Add(path);
                            }
                            else
                            {
                                var path = prop.Value.ToString();
                                if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                                    folders.Add(path);
                            }
                        }
                    }
                }
            }
            catch { }

            return folders;
        }
    }
}
