/*
 * Builds the app's save and custom-map folder paths and creates them on demand. On the Windows
 * player or editor the root is Davigo under Documents; elsewhere it is Davigo under
 * Application.persistentDataPath. Custom maps live in its OnlineMaps subfolder.
 */
using System;
using System.IO;
using UnityEngine;

namespace Garnevio.Govigedit
{
    public static class AppPaths
    {
        public const string SaveDirectoryName = "Davigo";
        private const string CustomMapsDirectory = "OnlineMaps";


        public const string GovigeditConfigLocation = "Assets\\GovigeditConfigs";
        public const string GovigeditAssetBrowserFavouritesLocation = "Assets\\GovigeditConfigs\\AssetBrowserFavourites";
        
        private static string SaveDirectory => SaveDirectoryName;

        private static bool IsPC => Application.platform == RuntimePlatform.WindowsPlayer
                                    || Application.platform == RuntimePlatform.WindowsEditor;


        public static string GetSaveDirectoryPath()
        {
            var path = Path.Combine(IsPC ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : Application.persistentDataPath, SaveDirectory);
            // CreateDirectory does nothing if the folder exists, so each call both returns the
            // path and makes sure it exists.
            Directory.CreateDirectory(path);
            return path;
        }

        public static string GetCustomMapsDirectoryPath()
        {
            var path = Path.Combine(GetSaveDirectoryPath(), CustomMapsDirectory);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Returns its argument so that folder creation can be chained into an expression.
        /// </summary>
        public static string EnsureDirectoryExists(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
