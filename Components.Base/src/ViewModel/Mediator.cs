using System;
using System.Collections.Generic;

namespace Components.Base.ViewModel
{
    /// <summary>
    /// Messages that view models exchange through the <see cref="Mediator"/>.
    /// </summary>
    public enum ViewModelMessages
    {
        CloseAllWindowsNotification,
        CloseConnection,
        CloseHMINotification,
        CloseView,
        CloseWindow,
        ConnectionChanged,
        ConnectionClosed,
        ConnectionOpened,
        DeviceDisconnected,
        LanguageChanged,
        Logout,
        NewDeviceChanged,
        OpenConnection,
        UpdateConnection,
        UpdateIdentification,
        UpdateProfile,
        UploadConfigFiles,
        // The main window's names for what the start window calls ConnectionOpened and
        // DeviceDisconnected: one message each, whichever window sends it.
        Connected = ConnectionOpened,
        Disconnected = DeviceDisconnected
    }

    /// <summary>
    /// Hands a message from one view model to every colleague registered for it. One instance is
    /// shared by all view models.
    /// </summary>
    public class Mediator
    {
        private static readonly Mediator instance = new Mediator();

        private readonly Dictionary<ViewModelMessages, List<Action<object>>> colleagues = new Dictionary<ViewModelMessages, List<Action<object>>>();

        /// <summary>
        /// The mediator shared by all view models.
        /// </summary>
        public static Mediator Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Registers a callback for a message. With keepOthers false it replaces the callbacks
        /// registered for that message before, so a view model created again is the only one
        /// that answers.
        /// </summary>
        public void Register(ViewModelMessages message, Action<object> callback, bool keepOthers = true)
        {
            lock (colleagues)
            {
                List<Action<object>> callbacks;
                if (!colleagues.TryGetValue(message, out callbacks))
                {
                    callbacks = new List<Action<object>>();
                    colleagues.Add(message, callbacks);
                }
                else if (!keepOthers)
                {
                    callbacks.Clear();
                }

                callbacks.Add(callback);
            }
        }

        /// <summary>
        /// Removes a callback; it must be the same delegate instance that was registered.
        /// </summary>
        public void Unregister(ViewModelMessages message, Action<object> callback)
        {
            lock (colleagues)
            {
                List<Action<object>> callbacks;
                if (colleagues.TryGetValue(message, out callbacks))
                    callbacks.Remove(callback);
            }
        }

        /// <summary>
        /// Calls every callback registered for the message with args, in the order they were
        /// registered.
        /// </summary>
        public void NotifyColleagues(ViewModelMessages message, object args)
        {
            List<Action<object>> callbacks;
            lock (colleagues)
            {
                if (!colleagues.TryGetValue(message, out callbacks))
                    return;
                callbacks = new List<Action<object>>(callbacks);
            }

            foreach (Action<object> callback in callbacks)
                callback(args);
        }
    }
}
