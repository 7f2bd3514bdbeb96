using System.Collections.Generic;
using System.IO;
using Components.Base.ViewModel;
using MU320Configurator.Model;
using MU320Configurator.ViewModel;
using Xunit;

namespace MU320Configurator.Tests.ViewModel
{
    /// <summary>
    /// The main window's jobs on a new configuration: an editor's OK changes the active
    /// configuration, and saving writes it as a .cid file.
    /// </summary>
    [Collection("TempFolder")]
    public class MainWindowViewModelTests : IClassFixture<NewConfigurationFixture>
    {
        private readonly NewConfigurationFixture fixture;

        public MainWindowViewModelTests(NewConfigurationFixture fixture)
        {
            this.fixture = fixture;
        }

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
            var box = AnsweringMessageBoxService.Registered();
            Parameters.MustSave = false;

            var editor = EditedIdentification("-23.5");
            bool ended = false;
            editor.EditEnded += (s, e) => ended = true;
            editor.OkCommand.Execute(null);

            Assert.True(ended);
            Assert.Empty(box.Errors);
            Assert.Equal("Yard7", new Identification().Location);
            Assert.True(Parameters.MustSave);

            // A new configuration was never saved: SaveFile asks where, as Save As.
            box.SaveFileName = Path.Combine(fixture.Folder, "bay7.cid");
            Assert.True(fixture.MainWindow.SaveFile());

            Assert.False(Parameters.MustSave);
            Assert.Equal(box.SaveFileName, Parameters.ActiveConfiguration.FileName);
            var saved = new Configuration(box.SaveFileName);
            Assert.Equal(NewConfigurationFixture.PartNumber, saved.Model);
            Assert.Contains("Yard7", File.ReadAllText(box.SaveFileName));
        }

        [Fact]
        public void RefusedFieldIsFocusedAndNothingIsSaved()
        {
            var box = AnsweringMessageBoxService.Registered();
            string latitude = new Identification().Latitude;

            var editor = EditedIdentification("95");
            var focused = new List<string>();
            bool ended = false;
            editor.FocusRequested += (s, e) => focused.Add(((object[])e.Parameters)[0].ToString());
            editor.EditEnded += (s, e) => ended = true;
            editor.OkCommand.Execute(null);

            Assert.Single(box.Errors);
            Assert.Equal(new[] { "LATITUDE" }, focused);
            Assert.False(ended);
            Assert.Equal(latitude, new Identification().Latitude);
        }
    }
}
