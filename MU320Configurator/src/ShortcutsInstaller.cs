/*
 * Installer hook that adds and removes shortcuts to the running assembly during setup. Install
 * reads three required parameters, treating any non-empty value as true. It then writes a desktop
 * shortcut, on the all-users desktop when requested and resolvable or else on the current user's
 * desktop, and a shortcut in a named Start Menu folder. Uninstall and Rollback share
 * DeleteShortcuts, which tries every location whatever options were used at install time and
 * removes the folder once it holds no files. Failures to create or delete a shortcut are shown in
 * a message box and do not stop the setup.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Windows.Forms;

namespace MU320Configurator.View
{
    /// <summary>
    /// Marks the class so that installer tools processing this assembly invoke it.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class ShortcutsInstaller : Installer
    {
        /// <summary>
        /// Cache for ShortcutTarget; null until it is first read.
        /// </summary>
        private string location;
        /// <summary>
        /// Re-implements Installer.Install.
        /// </summary>
        /// <param name="savedState"></param>
        public override void Install(IDictionary savedState)
        {
            base.Install(savedState);

            // check parameters
            if (!Context.Parameters.ContainsKey("ALLUSERS"))
                throw new Exception(string.Format("The {0} parameter has not been provided for the {1} class.", "ALLUSERS", GetType()));
            if (!Context.Parameters.ContainsKey("DESKTOP_SHORTCUT"))
                throw new Exception(string.Format("The {0} parameter has not been provided for the {1} class.", "DESKTOP_SHORTCUT", GetType()));
            if (!Context.Parameters.ContainsKey("START_MENU_FOLDER"))
                throw new Exception(string.Format("The {0} parameter has not been provided for the {1} class.", "START_MENU_FOLDER", GetType()));
            // Only the presence of each key is required. A key set to the empty string reads as
            // false and any other text as true, e.g. ALLUSERS="1" makes allUsers true.
            bool allUsers = Context.Parameters["ALLUSERS"] != string.Empty;
            bool createDesktopShortcut = Context.Parameters["DESKTOP_SHORTCUT"] != string.Empty;
            bool createStartMenuFolder = Context.Parameters["START_MENU_FOLDER"] != string.Empty;

            // desktop shortcut?
            if (createDesktopShortcut)
            {
                // Stays null when all-users is off or the WshShell lookup fails, which selects the
                // current user's desktop below.
                string desktop = null;

                // all-users?
                if (allUsers)
                {
                    // get 'All Users Desktop' folder
                    try
                    {
                        object key = "AllUsersDesktop";
                        IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                        desktop = shell.SpecialFolders.Item(ref key).ToString();  // throws if is an invalid key name
                    }
                    catch
                    {
                    }
                }

                // current user?
                if (desktop == null)
                    desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

                // create shortcut in root
                CreateShortcut(desktop, ShortcutName, ShortcutTarget, ShortcutDescription);
            }

            // start menu folder?
            if (createStartMenuFolder)
            {
                if (!Directory.Exists(StartMenuFolder))
                    Directory.CreateDirectory(StartMenuFolder);

                // create shortcut in folder
                CreateShortcut(StartMenuFolder, ShortcutName, ShortcutTarget, ShortcutDescription);
            }
        }

        private string StartMenuFolder
        {
            // Built from the StartMenu folder of the account running the installer plus the fixed
            // product name, whatever value ALLUSERS has.
            get { return Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + @"\MU320 Extended Configurator"; }
        }

        private string ShortcutTarget
        {
            get
            {
                if (location == null)
                {
                    // Location is the full path of the assembly holding this installer, so every
                    // shortcut points at that file.
                    location = System.Reflection.Assembly.GetExecutingAssembly().Location;
                }
                return location;
            }
        }

        private string ShortcutName
        {
            get { return "MU320 Extended Configurator"; }
        }

        private string ShortcutDescription
        {
            get { return "Launch " + ShortcutName; }
        }

        /// <summary>
        /// Re-implements Installer.Uninstall.
        /// </summary>
        /// <param name="savedState"></param>
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            // Uses the same cleanup as Rollback, covering every place Install may have written a
            // shortcut.
            DeleteShortcuts();
        }

        /// <summary>
        /// Re-implements Installer.Rollback.
        /// </summary>
        /// <param name="savedState"></param>
        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
            DeleteShortcuts();
        }

        /// <summary>
        /// Creates a shortcut.
        /// </summary>
        /// <param name="folder">The folder name.</param>
        /// <param name="name">The shortcut filename (without extension).</param>
        /// <param name="target">The shortcut target.</param>
        /// <param name="description">The shortcut description.</param>
        private void CreateShortcut(string folder, string name, string target, string description)
        {
            // The .lnk extension is appended here, so callers pass the bare name. WorkingDirectory
            // is set to the folder containing the target file.
            string filename = Path.Combine(folder, name + ".lnk");
            try
            {
                IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(filename);
                shortcut.TargetPath = target;
                shortcut.WorkingDirectory = Path.GetDirectoryName(target);
                shortcut.Description = description;
                shortcut.Save();
            }
            catch (Exception exc)
            {
                // The error is shown rather than rethrown, so a failed shortcut does not stop the
                // remaining install steps.
                MessageBox.Show(string.Format("The shortcut \"{0}\" could not be created.\n\n{1}", filename,
                    exc.ToString()), "Create Shortcut", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Deletes the shortcuts.
        /// </summary>
        private void DeleteShortcuts()
        {
            // all users?
            try
            {
                object key = "AllUsersDesktop";
                IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                // If the all-users desktop cannot be resolved, the catch below skips that location
                // and cleanup continues with the current user.
                string allUsersDesktop = shell.SpecialFolders.Item(ref key).ToString();  // throws if is an invalid key name

                // delete shortcut in root
                DeleteShortcut(allUsersDesktop, ShortcutName);
            }
            catch
            {
                // nothing...
            }

            // current users?

            // delete shortcut in root
            DeleteShortcut(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), ShortcutName);

            // delete from start menu
            DeleteShortcut(StartMenuFolder, ShortcutName);

            // delete folder if empty
            if (Directory.Exists(StartMenuFolder) && Directory.GetFiles(StartMenuFolder).Length == 0)
                Directory.Delete(StartMenuFolder, true);
        }

        /// <summary>
        /// Deletes a shortcut.
        /// </summary>
        /// <param name="folder">The folder name.</param>
        /// <param name="name">The shortcut file name (without extension).</param>
        private void DeleteShortcut(string folder, string name)
        {
            string filename = Path.Combine(folder, name + ".lnk");
            FileInfo info = new FileInfo(filename);
            // A missing file is ignored, so cleaning a location that never received a shortcut
            // does nothing.
            if (info.Exists)
            {
                try
                {
                    info.Delete();
                }
                catch (Exception exc)
                {
                    MessageBox.Show(string.Format("The shortcut \"{0}\" could not be deleted.\n\n{1}",
                        filename, exc.ToString()), "Delete Shortcut", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }
    }
}
