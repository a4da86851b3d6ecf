// Stand-in for the native file dialog: lists the folder's matching files and reads a path from the console.
using System;
using System.IO;
using System.Linq;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public static class StandaloneFileBrowser
    {
        /// <summary>
        /// Takes one path, relative to the directory or absolute; an empty line or the end of
        /// input cancels.
        /// </summary>
        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            Console.WriteLine(title);
            foreach (var file in extensions.SelectMany(filter => filter.Extensions).SelectMany(extension => Directory.GetFiles(directory, "*." + extension)))
                Console.WriteLine(Path.GetFileName(file));

            var path = Console.ReadLine();
            return string.IsNullOrEmpty(path) ? new string[0] : new[] { Path.Combine(directory, path) };
        }
    }
}
