/*
 * Drives the start window's and the main window's view models through their commands and events,
 * with no windows shown. The test subscribes to OpenDialogRequested in place of the view: it
 * records each requested window type and answers the login request by setting Parameters.User and
 * Password. Login and connection steps may finish on another thread, so the tests wait on a
 * BlockingCollection with the inherited Timeout. The session lives in static state (Parameters,
 * Settings, the Mediator, the thread's UI culture), so each test puts back what it changed in a
 * finally block and unregisters its view model's events.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Xml.Linq;
using Components.Base.ViewModel;
using Components.Communication.Objects;
using MU320Configurator.Model;
using MU320Configurator.Util;
using MU320Configurator.ViewModel;
using Services;
using Xunit;

namespace MU320Configurator.Tests.ViewModel
{
    /// <summary>
    /// The jobs of the start window under its view (HMI: login, connect to the device stand-in,
    /// open; communication setup, language, about, exit) and the main window's HMI.
    /// </summary>
    [Collection("TempFolder")]
    public class WindowJobsTests : DeviceSession
    {
        /// <summary>
        /// A first HMI run with no connection asks for the login first; once the handler fills the
        /// credentials, the job connects and then requests the HMI window.
        /// </summary>
        [Fact]
        public void Hmi_WithoutSession_AsksTheLoginConnectsAndOpensTheHmi()
        {
            // The HMI of the start window runs without a configuration.
            Parameters.ActiveConfiguration = null;
            var start = new StartWindowViewModel("en-US");
            // A BlockingCollection keeps the requests in the order they were raised and lets the
            // test wait for those raised on another thread.
            var dialogs = new BlockingCollection<WindowType>();
            start.OpenDialogRequested += (s, e) =>
            {
                var type = (WindowType)e.Parameters[0];
                // Only the login dialog needs an answer; the user and password set here are what
                // the login window's OK leaves in Parameters.
                if (type == WindowType.UserLogged)
                {
                    Parameters.User = "MON";
                    Parameters.Password = "monpass";
                }
                dialogs.Add(type);
            };

            start.HMICommand.Execute(null);

            Assert.Equal(WindowType.UserLogged, dialogs.Take());
            Assert.True(dialogs.TryTake(out WindowType opened, Timeout));
            Assert.Equal(WindowType.HMI, opened);
            Assert.True(Parameters.IsConnected);
            Assert.True(start.ButtonsPanelEnabled);

            // Connected: the HMI opens with no login.
            start.HMICommand.Execute(null);
            // A second run while connected asks for no login: the HMI request is the only one.
            Assert.Equal(WindowType.HMI, dialogs.Take());
            start.UnregisterEvents();
        }

        /// <summary>
        /// On the first run user is null, so the login counts as cancelled; on the second run the
        /// login succeeds, and only then is the HMI status window requested.
        /// </summary>
        [Fact]
        public void MainWindowHmi_WithoutSession_AsksTheLogin_AndConnectsOnlyWhenLoggedIn()
        {
            Parameters.ActiveConfiguration = null;
            var main = new MainWindowViewModel();
            var dialogs = new BlockingCollection<WindowType>();
            string user = null;
            main.OpenDialogRequested += (s, e) =>
            {
                var type = (WindowType)e.Parameters[0];
                if (type == WindowType.UserLogged)
                {
                    Parameters.User = user;
                    Parameters.Password = user != null ? "monpass" : null;
                }
                dialogs.Add(type);
            };

            // The login is cancelled.
            main.IHMStatusCommand.Execute(null);
            Assert.True(dialogs.TryTake(out WindowType login, Timeout));
            Assert.Equal(WindowType.UserLogged, login);
            // Nothing arrives within two seconds and the session stays unconnected, so a cancelled
            // login stops the job before it connects.
            Assert.False(dialogs.TryTake(out _, TimeSpan.FromSeconds(2)));
            Assert.False(Parameters.IsConnected);

            user = "MON";
            main.IHMStatusCommand.Execute(null);
            Assert.True(dialogs.TryTake(out login, Timeout));
            Assert.Equal(WindowType.UserLogged, login);
            Assert.True(dialogs.TryTake(out WindowType opened, Timeout));
            Assert.Equal(WindowType.HMIStatus, opened);
            Assert.True(Parameters.IsConnected);
            main.UnregisterEvents();
        }

        /// <summary>
        /// Communication setup: the window's OK writes the settings beside the program; a change
        /// drops the session, so the next job connects with the new settings.
        /// </summary>
        [Fact]
        public void CommunicationSetup_AChangeIsKeptAndDropsTheSession()
        {
            // The test opens a session first, so that dropping it can be observed.
            Assert.Equal(MUResult.OK, Connect("MON", "monpass", false));
            var start = new StartWindowViewModel("en-US");
            var previous = new CommunicationParameters();
            previous.GetParametersFromSettings();
            int disconnected = 0;
            // Counts how often the session's end is announced through the Mediator; exactly one
            // announcement is expected.
            Action<object> colleague = o => disconnected++;
            Mediator.Instance.Register(ViewModelMessages.DeviceDisconnected, colleague);
            try
            {
                // The settings are passed back as read, with no change, so the session is kept.
                start.UpdateCommunicationParameters(previous);
                Assert.True(Parameters.IsConnected);

                // What the setup window's OK writes.
                Settings.IpAddress = "127.0.0.2";
                // previous still holds the old address, so the new Settings address is a change:
                // the file is written, and the connection is closed, cleared and announced once.
                start.UpdateCommunicationParameters(previous);

                Assert.Equal("127.0.0.2", XDocument.Load(Settings.FileName).Root.Element("IpAddress").Value);
                Assert.False(Parameters.IsConnected);
                Assert.Null(Parameters.CommunicationConnection);
                Assert.Equal(1, disconnected);
            }
            finally
            {
                // Puts the address back and removes the counter so that later tests see neither.
                Settings.IpAddress = "127.0.0.1";
                Mediator.Instance.Unregister(ViewModelMessages.DeviceDisconnected, colleague);
                start.UnregisterEvents();
            }
        }

        [Fact]
        public void Language_ChangesOnlyToTheOtherLanguage_AndItsTextsAreShown()
        {
            // ChangeLanguageCommand changes the thread's UI culture, so the culture is kept here
            // and restored in finally.
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            var start = new StartWindowViewModel("en-US");
            var saved = new List<string>();
            start.OnLanguageChanged += (s, e) => saved.Add((string)e.Parameters[0]);
            try
            {
                // Choosing the language already in use raises no OnLanguageChanged event.
                start.ChangeLanguageCommand.Execute("en-US");
                Assert.Empty(saved);

                // Choosing the other language raises OnLanguageChanged once with its name,
                // switches the thread's UI culture and checks PT.
                start.ChangeLanguageCommand.Execute("pt-BR");

                Assert.Equal(new[] { "pt-BR" }, saved);
                Assert.Equal("pt-BR", Thread.CurrentThread.CurrentUICulture.Name);
                Assert.Equal("PT", start.LanguageChecked);
                // The program's texts come from the pt-BR resources, and from the neutral ones again after en-US.
                Assert.Equal(new[] { "Abrir", "Entradas Binárias" }, new[] { start.OpenLabel, Components.LanguageResources.Properties.Resources.Binary_Inputs });
                start.ChangeLanguageCommand.Execute("en-US");
                Assert.Equal(new[] { "Open", "Binary Inputs" }, new[] { start.OpenLabel, Components.LanguageResources.Properties.Resources.Binary_Inputs });
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
                start.UnregisterEvents();
            }
        }

        [Fact]
        public void About_ShowsTheProgramsVersion_AndOkClosesTheDialog()
        {
            var about = new AboutViewModel();
            object[] closed = null;
            about.CloseRequested += (s, e) => closed = e.Parameters;

            Version version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            Assert.EndsWith(string.Format(" {0}.{1}.{2}", version.Major, version.Minor, version.Build), about.VersionLabel);
            about.OkCommand.Execute(null);

            // OK asks the view to close with the single parameter true.
            Assert.Equal(new object[] { true }, closed);
            about.UnregisterEvents();
        }

        /// <summary>
        /// EndsApplication answers whether the window stays open.
        /// </summary>
        [Fact]
        public void Exit_IsRefusedWhileAProcessRuns_AndClearsTheSessionWhenConfirmed()
        {
            // While a process runs, exit is refused without a question. With no process running, a
            // No answer keeps the window and the session, and a Yes answer lets it close and
            // clears the user, the password and the connection.
            var start = new StartWindowViewModel("en-US");
            Parameters.User = "CFG";
            Parameters.Password = "cfgpass";
            Parameters.IsConnected = true;
            try
            {
                Parameters.ProcessRunning = true;
                Assert.True(start.EndsApplication());
                Parameters.ProcessRunning = false;
                // messages is the inherited message box recorder; its Answer is what the exit
                // confirmation returns.
                messages.Answer = MessageBoxResult.No;
                Assert.True(start.EndsApplication());
                Assert.Equal("CFG", Parameters.User);

                messages.Answer = MessageBoxResult.Yes;
                Assert.False(start.EndsApplication());

                Assert.Null(Parameters.User);
                Assert.Null(Parameters.Password);
                Assert.False(Parameters.IsConnected);
            }
            finally
            {
                // ProcessRunning is static, so it is reset here even if an assertion fails.
                Parameters.ProcessRunning = false;
                start.UnregisterEvents();
            }
        }
    }
}
