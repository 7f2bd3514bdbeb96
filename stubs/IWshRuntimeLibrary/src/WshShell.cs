// Stand-in for IWshRuntimeLibrary, the Windows Script Host object model (a COM library that no
// package serves): the members ShortcutsInstaller calls, doing their work without COM.
using System;
using System.Collections.Generic;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// A collection whose items are read by name, as the shell's special folders are.
    /// </summary>
    public interface IWshCollection
    {
        object Item(ref object Index);
    }

    /// <summary>
    /// The shell: its special folders and the shortcuts it makes.
    /// </summary>
    public class WshShell
    {
        /// <summary>
        /// The special folders, by their Windows Script Host names.
        /// </summary>
        public IWshCollection SpecialFolders
        {
            get { return new SpecialFolderCollection(); }
        }

        /// <summary>
        /// A shortcut to be saved at pathLink (a .lnk file); it is written by its Save.
        /// </summary>
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }

        /// <summary>
        /// Gives the path of a special folder; a name it does not know, or a folder this system
        /// does not have, throws.
        /// </summary>
        private class SpecialFolderCollection : IWshCollection
        {
            private static readonly Dictionary<string, Environment.SpecialFolder> folders = new Dictionary<string, Environment.SpecialFolder>(StringComparer.OrdinalIgnoreCase)
            {
                { "AllUsersDesktop", Environment.SpecialFolder.CommonDesktopDirectory },
                { "AllUsersStartMenu", Environment.SpecialFolder.CommonStartMenu },
                { "AllUsersPrograms", Environment.SpecialFolder.CommonPrograms },
                { "Desktop", Environment.SpecialFolder.DesktopDirectory },
                { "StartMenu", Environment.SpecialFolder.StartMenu },
                { "Programs", Environment.SpecialFolder.Programs }
            };

            public object Item(ref object Index)
            {
                string name = Convert.ToString(Index);
                string path = folders.ContainsKey(name) ? Environment.GetFolderPath(folders[name]) : string.Empty;
                if (path.Length == 0)
                    throw new ArgumentException(string.Format("Unknown special folder \"{0}\".", name));
                return path;
            }
        }
    }
}
