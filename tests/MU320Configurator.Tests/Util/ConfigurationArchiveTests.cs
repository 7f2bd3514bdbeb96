using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Tar;
using MU320Configurator.Util;
using Xunit;

namespace MU320Configurator.Tests.Util
{
    /// <summary>
    /// cfg.tar received from the device: a file that does not match its manifest, or an entry
    /// outside the archive's folder, is refused (the manifest of a good archive is checked by the
    /// device stand-in when the send job sends one). These tests change the current directory and
    /// use Constants.TEMP_PATH/cfg.tar, so they share the "TempFolder" collection.
    /// </summary>
    [Collection("TempFolder")]
    public class ConfigurationArchiveTests : IDisposable
    {
        private readonly string workDir = Path.Combine(Path.GetTempPath(), "cfgtar-" + Guid.NewGuid().ToString("N"));
        private readonly string previousDir = Directory.GetCurrentDirectory();

        public ConfigurationArchiveTests()
        {
            Directory.CreateDirectory(workDir);
            Directory.CreateDirectory(Constants.TEMP_PATH);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previousDir);
            Directory.Delete(workDir, true);
        }

        /// <summary>
        /// Writes the three source files and builds cfg.tar from them in workDir, as the transfer does.
        /// </summary>
        private string BuildArchive()
        {
            File.WriteAllText(Path.Combine(workDir, "src.cid"), "<SCL>cid</SCL>");
            File.WriteAllText(Path.Combine(workDir, "src.st"), "PROGRAM logic END_PROGRAM");
            File.WriteAllText(Path.Combine(workDir, "src.extref"), "references");
            Directory.SetCurrentDirectory(workDir);

            string tar = Utility.LoadConfigurationToSend("src.cid", "src.st", "src.extref");

            Assert.Equal("cfg.tar", tar);
            return Path.Combine(workDir, tar);
        }

        /// <summary>
        /// The cid is checked before anything is copied, the logic file as it is copied.
        /// </summary>
        [Theory]
        [InlineData("cfg.cid")]
        [InlineData("logic.st")]
        public void TamperedFileIsRefused(string tamperedFile)
        {
            string tar = BuildArchive();
            string extracted = Path.Combine(workDir, "x");
            Assert.True(Utility.ExtractTar(tar, extracted));
            File.AppendAllText(Path.Combine(extracted, "cfg", tamperedFile), "changed");
            Directory.SetCurrentDirectory(extracted);
            Assert.True(Utility.CreateTar(Path.Combine(Constants.TEMP_PATH, "cfg.tar"), "cfg"));
            string destLogic = Path.Combine(workDir, "out", "a.st");

            Assert.False(Utility.SaveReceivedConfiguration(Path.Combine(workDir, "out", "a.cid"), destLogic, Path.Combine(workDir, "out", "a.extref")));
            Assert.False(File.Exists(destLogic));
        }

        [Fact]
        public void EntryOutsideTheFolderIsRefused()
        {
            string tar = Path.Combine(workDir, "evil.tar");
            using (var output = new TarOutputStream(File.Create(tar), Encoding.UTF8))
            {
                byte[] data = Encoding.UTF8.GetBytes("x");
                TarEntry entry = TarEntry.CreateTarEntry("../evil.txt");
                entry.Size = data.Length;
                output.PutNextEntry(entry);
                output.Write(data, 0, data.Length);
                output.CloseEntry();
            }

            Assert.False(Utility.ExtractTar(tar, Path.Combine(workDir, "x")));
            Assert.False(File.Exists(Path.Combine(workDir, "evil.txt")));
        }
    }
}
