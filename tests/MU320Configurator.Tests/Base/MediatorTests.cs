/*
 * Checks how the shared Mediator singleton routes messages: a colleague registered for one message
 * gets only that message's arguments, and stops getting them once it is unregistered.
 */
using System.Collections.Generic;
using Components.Base.ViewModel;
using Xunit;

namespace MU320Configurator.Tests.Base
{
    public class MediatorTests
    {
        /// <summary>
        /// A registered colleague gets the message and its argument; once unregistered it no
        /// longer does.
        /// </summary>
        [Fact]
        public void DeliversToRegisteredColleagueUntilUnregistered()
        {
            var received = new List<object>();
            // The delegate is kept in one variable so that Register and Unregister receive the
            // same delegate.
            System.Action<object> colleague = received.Add;
            Mediator.Instance.Register(ViewModelMessages.UploadConfigFiles, colleague);

            Mediator.Instance.NotifyColleagues(ViewModelMessages.UploadConfigFiles, "first");
            // This notification is for a different message, so it must not add to received.
            Mediator.Instance.NotifyColleagues(ViewModelMessages.UpdateProfile, "other message");
            Mediator.Instance.Unregister(ViewModelMessages.UploadConfigFiles, colleague);
            Mediator.Instance.NotifyColleagues(ViewModelMessages.UploadConfigFiles, "second");

            Assert.Equal(new object[] { "first" }, received);
        }
    }
}
