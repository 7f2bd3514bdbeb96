using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.Tar;
using MU320Configurator.Util;
using Xunit;

namespace MU320Configurator.Tests.Util
{
    /// <summary>
    /// cfg.tar as it is sent to the device and read back from it. These tests change the current
    /// directory and use Constants.TEMP_PATH/cfg.tar, so they share the "TempFolder" collection.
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

        private static string Md5(string file)
        {
            return Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant();
        }

        [Fact]
        public void ArchiveIsReadBackWithItsManifest()
        {
            string tar = BuildArchive();

            string extracted = Path.Combine(workDir, "x");
            Assert.True(Utility.ExtractTar(tar, extracted));
            string[] manifest = File.ReadAllText(Path.Combine(extracted, "cfg", "md5")).Split('\n');
            Assert.Equal(new[] { "cfg.cid", "logic.st", "references.extref" }, manifest.Select(l => l.Split("  ")[1]));
            foreach (string line in manifest)
                Assert.Equal(Md5(Path.Combine(extracted, "cfg", line.Split("  ")[1])), line.Split("  ")[0]);

            File.Copy(tar, Path.Combine(Constants.TEMP_PATH, "cfg.tar"), true);
            string[] dest = { Path.Combine(workDir, "out", "a.cid"), Path.Combine(workDir, "out", "a.st"), Path.Combine(workDir, "out", "a.extref") };

            Assert.True(Utility.SaveReceivedConfiguration(dest[0], dest[1], dest[2]));
            Assert.Equal("<SCL>cid</SCL>", File.ReadAllText(dest[0]));
            Assert.Equal("PROGRAM logic END_PROGRAM", File.ReadAllText(dest[1]));
            Assert.Equal("references", File.ReadAllText(dest[2]));
        }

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
