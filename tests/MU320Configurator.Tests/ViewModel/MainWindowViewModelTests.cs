/*
 * Drives the main window and the identification editor against the shared new-configuration
 * fixture, and checks results through the global Parameters state, a MessageBoxRecorder and files
 * written into the fixture's folder. Each test registers a recorder first: its Errors list
 * collects error messages and its SaveFileName answers the save-file prompt. Parameters holds one
 * active configuration that all the tests share, so values set in one test can be seen by another.
 * For that reason each assertion checks values its own test set, and MustSave is reset before it
 * is tested. Being in the TempFolder collection keeps these tests from running in parallel with
 * other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Components.Logic.Model;
using MU320Configurator.Model;
using MU320Configurator.ViewModel;
using PdfSharpCore.Pdf.IO;
using Xunit;

namespace MU320Configurator.Tests.ViewModel
{
    /// <summary>
    /// The main window's file jobs on a new configuration: an editor's OK changes the active
    /// configuration, saving writes it as a .cid file, a saved file opens again and the report is
    /// exported as a PDF.
    /// </summary>
    [Collection("TempFolder")]
    public class MainWindowViewModelTests : IClassFixture<NewConfigurationFixture>
    {
        /// <summary>
        /// Created once by xUnit and shared by every test in the class; it supplies the main window
        /// and the folder the saved files go to.
        /// </summary>
        private readonly NewConfigurationFixture fixture;

        public MainWindowViewModelTests(NewConfigurationFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Builds an editor with fixed identification values and only the latitude varied, so one
        /// test can make a valid edit (-23.5) and another a refused one (95).
        /// </summary>
        private static IdentificationViewModel EditedIdentification(string latitude)
        {
            var editor = new IdentificationViewModel();
            editor.Identification.Identifier = "MU320_Bay7";
            editor.Identification.Location = "Yard7";
            editor.Identification.Owner = "Utility";
            editor.Identification.Latitude = latitude;
            editor.Identification.Longitude = "-46.6";
            editor.Identification.Altitude = "760";
            return editor;
        }

        [Fact]
        public void EditorOkChangesTheConfigurationThatSaveFileWritesAsCid()
        {
            var box = MessageBoxRecorder.Register();
            // Cleared first so the later assertion proves that this OK set MustSave, not an
            // earlier test.
            Parameters.MustSave = false;

            var editor = EditedIdentification("-23.5");
            bool ended = false;
            editor.EditEnded += (s, e) => ended = true;
            editor.OkCommand.Execute(null);

            Assert.True(ended);
            Assert.Empty(box.Errors);
            // A new Identification is read back to show that OK committed the edit beyond the
            // editor itself.
            Assert.Equal("Yard7", new Identification().Location);
            Assert.True(Parameters.MustSave);
            // The IED is renamed in its access points too.
            Assert.Equal("MU320_Bay7", Parameters.ActiveConfiguration.IEDName);
            Assert.All(Parameters.ActiveConfiguration.SCLObject.Configuration.Communication.SubNetwork.SelectMany(s => s.ConnectedAP), ap => Assert.Equal("MU320_Bay7", ap.iedName));

            // A new configuration was never saved: SaveFile asks where, as Save As.
            box.SaveFileName = Path.Combine(fixture.Folder, "bay7.cid");
            Assert.True(fixture.MainWindow.SaveFile());

            Assert.False(Parameters.MustSave);
            Assert.Equal(box.SaveFileName, Parameters.ActiveConfiguration.FileName);
            // Reading the file back as a Configuration and comparing its Model to the fixture's
            // part number checks that the written file parses, not only that text was written.
            var saved = new Configuration(box.SaveFileName);
            Assert.Equal(NewConfigurationFixture.PartNumber, saved.Model);
            Assert.Contains("Yard7", File.ReadAllText(box.SaveFileName));
        }

        [Fact]
        public void RefusedFieldIsFocusedAndNothingIsSaved()
        {
            var box = MessageBoxRecorder.Register();
            // Captured before the edit so the last assertion shows the refused OK left the stored
            // latitude unchanged.
            string latitude = new Identification().Latitude;

            // 95 lies beyond the plus or minus 90 degrees a latitude can take, and the test
            // expects the editor to refuse it.
            var editor = EditedIdentification("95");
            var focused = new List<string>();
            bool ended = false;
            // The event's Parameters is an object array whose first item is the field name, so
            // collecting them checks that only LATITUDE is focused.
            editor.FocusRequested += (s, e) => focused.Add(((object[])e.Parameters)[0].ToString());
            editor.EditEnded += (s, e) => ended = true;
            editor.OkCommand.Execute(null);

            Assert.Single(box.Errors);
            Assert.Equal(new[] { "LATITUDE" }, focused);
            Assert.False(ended);
            Assert.Equal(latitude, new Identification().Latitude);
        }

        /// <summary>
        /// Open (MainWindow(path, false)): the saved file's identification and its logic, kept in
        /// the file's private section, are loaded back.
        /// </summary>
        [Fact]
        public void OpenCid_LoadsTheSavedIdentificationAndLogic()
        {
            var box = MessageBoxRecorder.Register();
            var identification = new Identification();
            identification.Location = "Substation North";
            // Save commits the location into the active configuration before that configuration is
            // written to the file.
            identification.Save();
            // Takes the first binary output and the third binary input (index 2) and joins them
            // with an inverted element, so the reload can check both the link and its isNot flag.
            LogicOutput output = Parameters.ActiveStructuredTextConfiguration.LnList.OfType<BinaryOutputLogic>().Single().IndList[0];
            LogicInput input = Parameters.ActiveStructuredTextConfiguration.LnList.OfType<BinaryInputLogic>().Single().IndList[2];
            var equation = new LogicEquation(output.dataAttribute);
            equation.LogicElements.Add(new LogicElement(input, true));
            output.SetLogicEquation(equation);
            string fileName = Path.Combine(fixture.Folder, "north.cid");
            Parameters.ActiveConfiguration.SaveFile(fileName, false, true);

            // Opening replaces the active configuration with the one read from the file, so the
            // assertions below see only what was saved.
            NewConfigurationFixture.OpenFile(fileName).UnregisterEvents();

            Assert.Equal(fileName, Parameters.ActiveConfiguration.FileName);
            Assert.Equal("Substation North", new Identification().Location);
            LogicOutput reloaded = Parameters.ActiveStructuredTextConfiguration.LnList.OfType<BinaryOutputLogic>().Single().IndList[0];
            LogicElement element = Assert.Single(reloaded.GetLogicElements());
            Assert.True(element.isNot);
            Assert.Equal(input.IEC61850Name, element.Element.IEC61850Name);
            Assert.False(Parameters.MustSave);
            Assert.Empty(box.Errors);
        }

        /// <summary>
        /// A file without the private parameters block is given one when it is saved, holding the
        /// parameters built when it was read and changed since.
        /// </summary>
        [Fact]
        public void SaveFile_AddsThePrivateParametersAFileLacks()
        {
            string fileName = Path.Combine(fixture.Folder, "older.cid");
            Parameters.ActiveConfiguration.SaveFile(fileName, false, true);
            XDocument file = XDocument.Load(fileName);
            // Removes the REASON_PARAMETERS Private element to make the file lack it. Single also
            // fails the test if the save wrote none or several.
            file.Descendants().Single(o => o.Name.LocalName == "Private" && (string)o.Attribute("type") == "REASON_PARAMETERS").Remove();
            file.Save(fileName);

            var older = new Configuration(fileName);
            // Changes a value after reading, so the check shows the added block holds edits made
            // after loading and not only what was read.
            older.PrivateParameters.TimeSourceConfiguration.sourceId = 2;
            older.SaveFile(fileName, false, false);

            Assert.Equal(2, new Configuration(fileName).PrivateParameters.TimeSourceConfiguration.sourceId);
        }

        [Fact]
        public void ExportConfigurationAsPDF_WritesTheReportSections()
        {
            var box = MessageBoxRecorder.Register();
            box.SaveFileName = Path.Combine(fixture.Folder, "configuration.pdf");

            Assert.True(fixture.MainWindow.ExportConfigurationAsPDF());

            using var document = PdfReader.Open(box.SaveFileName, PdfDocumentOpenMode.ReadOnly);
            // The expected section names are matched against the PDF's outline titles, read back
            // with PdfSharpCore.
            var titles = document.Outlines.Select(o => o.Title).ToList();
            // Expected titles come from the resource strings under the current UI culture, so the
            // test holds for whichever language the report uses.
            var resources = MU320Configurator.Util.Properties.Resources.ResourceManager;
            foreach (string section in new[] { "IED", "Network", "Synchronization", "Mod_Beh", "Simulated_Messages", "Power_System", "GOOSE", "Sampled_Values", "VT_Fuse_Failure" })
                Assert.Contains(resources.GetString(section), titles);
            Assert.Empty(box.Errors);
        }
    }
}
