// Stand-in for IWshRuntimeLibrary, the Windows Script Host object model (a COM library that no
// package serves): the members ShortcutsInstaller calls, doing their work without COM.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// A shortcut to a file: what it points at, where it starts and its comment.
    /// </summary>
    public interface IWshShortcut
    {
        string FullName { get; }
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        string Description { get; set; }

        /// <summary>
        /// Writes the shortcut to FullName.
        /// </summary>
        void Save();
    }

    /// <summary>
    /// Saves itself as a Shell Link (.lnk) file as Windows reads it ([MS-SHLLINK]): the header,
    /// the target as a local path (LinkInfo), then the description and the working directory.
    /// </summary>
    internal class WshShortcut : IWshShortcut
    {
        #region Shell Link constants

        private const int HeaderSize = 0x4C;
        private const int HasLinkInfo = 0x02;
        private const int HasName = 0x04;
        private const int HasWorkingDir = 0x10;
        private const int IsUnicode = 0x80;
        private const int LinkInfoHeaderSize = 0x24;
        private const int VolumeIDSize = 0x11;
        private const int DriveFixed = 3;
        private const int ShowNormal = 1;
        private static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");

        #endregion

        public WshShortcut(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; private set; }
        public string TargetPath { get; set; }
        public string WorkingDirectory { get; set; }
        public string Description { get; set; }

        public void Save()
        {
            int flags = IsUnicode | (string.IsNullOrEmpty(TargetPath) ? 0 : HasLinkInfo)
                | (string.IsNullOrEmpty(Description) ? 0 : HasName) | (string.IsNullOrEmpty(WorkingDirectory) ? 0 : HasWorkingDir);

            using (BinaryWriter writer = new BinaryWriter(File.Create(FullName)))
            {
                // header: size, class id, flags, attributes, three times, size, icon, show command,
                // hot key and reserved fields
                writer.Write(HeaderSize);
                writer.Write(LinkClsid.ToByteArray());
                writer.Write(flags);
                writer.Write(0);
                writer.Write(new byte[24]);
                writer.Write(0);
                writer.Write(0);
                writer.Write(ShowNormal);
                writer.Write(new byte[12]);

                if ((flags & HasLinkInfo) != 0)
                    WriteLinkInfo(writer, Path.GetFullPath(TargetPath));
                if ((flags & HasName) != 0)
                    WriteString(writer, Description);
                if ((flags & HasWorkingDir) != 0)
                    WriteString(writer, WorkingDirectory);

                // terminal block
                writer.Write(0);
            }
        }

        /// <summary>
        /// The target as the local base path of a fixed volume, in ANSI and in Unicode.
        /// </summary>
        private static void WriteLinkInfo(BinaryWriter writer, string target)
        {
            byte[] ansiPath = Encoding.Latin1.GetBytes(target + "\0");
            byte[] unicodePath = Encoding.Unicode.GetBytes(target + "\0");
            int localBasePathOffset = LinkInfoHeaderSize + VolumeIDSize;
            int commonPathSuffixOffset = localBasePathOffset + ansiPath.Length;
            int unicodePathOffset = commonPathSuffixOffset + 1;
            int size = unicodePathOffset + unicodePath.Length + 2;

            writer.Write(size);
            writer.Write(LinkInfoHeaderSize);
            writer.Write(1);                        // VolumeIDAndLocalBasePath
            writer.Write(LinkInfoHeaderSize);       // volume id offset
            writer.Write(localBasePathOffset);
            writer.Write(0);                        // no network link
            writer.Write(commonPathSuffixOffset);
            writer.Write(unicodePathOffset);
            writer.Write(unicodePathOffset + unicodePath.Length);

            // volume id: size, drive type, serial number, label offset, empty label
            writer.Write(VolumeIDSize);
            writer.Write(DriveFixed);
            writer.Write(0);
            writer.Write(0x10);
            writer.Write((byte)0);

            writer.Write(ansiPath);
            writer.Write((byte)0);                  // empty common path suffix
            writer.Write(unicodePath);
            writer.Write((short)0);                 // empty Unicode common path suffix
        }

        /// <summary>
        /// A string data field: its length in characters, then its UTF-16 characters.
        /// </summary>
        private static void WriteString(BinaryWriter writer, string value)
        {
            writer.Write((ushort)value.Length);
            writer.Write(Encoding.Unicode.GetBytes(value));
        }
    }
}
