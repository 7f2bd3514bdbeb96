using System;
using System.IO;
using System.Linq;
using Components.Logic.Util;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace MU320Configurator.Tests.LogicPrograms
{
    /// <summary>
    /// The logic program checked by the logic compiler in Utils beside the program (here its
    /// stand-in, which the build copies there).
    /// </summary>
    public class CompileLogicFileTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "compile-" + Guid.NewGuid().ToString("N"));

        public CompileLogicFileTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SavedLogicCompiles()
        {
            string file = Path.Combine(folder, "logic.st");
            new BoardLogic(file).Save(file, "1234");

            Assert.True(Utility.CompileLogicFile(file, folder));
            Assert.NotEmpty(File.ReadAllText(Path.Combine(folder, Constants.DEFAULT_OUT_DAT)));
        }

        [Fact]
        public void CompilerErrorIsLoggedWithTheMessageOfItsCode()
        {
            string file = Path.Combine(folder, "logic.st");
            File.WriteAllText(file, LogicProgramTests.Program("DIGOUT0 := ;"));
            MemoryTarget log = new MemoryTarget() { Layout = "${message}" };
            LoggingConfiguration previous = LogManager.Configuration;
            LoggingConfiguration configuration = new LoggingConfiguration();
            configuration.AddRule(LogLevel.Error, LogLevel.Fatal, log, "Components.Logic.Util.Utility");
            LogManager.Configuration = configuration;
            try
            {
                Assert.False(Utility.CompileLogicFile(file, folder));
            }
            finally
            {
                LogManager.Configuration = previous;
            }

            Assert.Contains("Error at equation input. Error at equation input (right part).", log.Logs);
        }
    }
}
