// Stand-in for Acr.UserDialogs: only the members the app calls. Alerts and loading messages are
// written to the console and kept in UserDialogs.Shown; confirm and action-sheet answers come
// from queues that the caller fills, and with nothing queued the person is taken to have
// cancelled.
//
// A test fills the queues before the step that asks, for example:
//     UserDialogs.ConfirmAnswers.Enqueue(true);              // press the OK ("YES") button
//     UserDialogs.ActionSheetAnswers.Enqueue("Create PDF");  // press the entry with this text
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black,
        Clear
    }

    public interface IProgressDialog
    {
        void Hide();
    }

    public interface IUserDialogs
    {
        void Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IProgressDialog Loading();
    }

    public static class UserDialogs
    {
        /// <summary>
        /// The dialogs the app uses; a test may put its own in place.
        /// </summary>
        public static IUserDialogs Instance { get; set; } = new ConsoleUserDialogs();

        /// <summary>
        /// Every alert, confirm, action sheet and loading message shown, one line each, in order.
        /// </summary>
        public static List<string> Shown { get; } = new List<string>();

        /// <summary>
        /// Answers for ConfirmAsync: true presses the OK button, false the cancel button.
        /// </summary>
        public static Queue<bool> ConfirmAnswers { get; } = new Queue<bool>();

        /// <summary>
        /// Answers for ActionSheetAsync: the text of the entry the person presses.
        /// </summary>
        public static Queue<string> ActionSheetAnswers { get; } = new Queue<string>();

        internal static void Show(string line)
        {
            Console.WriteLine(line);
            Shown.Add(line);
        }
    }

    /// <summary>
    /// Shows the dialogs on the console. One loading indicator is shown at a time, as on the phone.
    /// </summary>
    public class ConsoleUserDialogs : IUserDialogs, IProgressDialog
    {
        private bool _loading;

        public void Alert(string message, string title = null, string okText = null)
        {
            UserDialogs.Show("alert: " + WithTitle(title, message));
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            bool answer = UserDialogs.ConfirmAnswers.Count > 0 && UserDialogs.ConfirmAnswers.Dequeue();
            string pressed = answer ? (okText ?? "OK") : (cancelText ?? "Cancel");
            UserDialogs.Show("confirm: " + WithTitle(title, message) + " -> " + pressed);
            return Task.FromResult(answer);
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var entries = new List<string>();
            if (destructive != null)
            {
                entries.Add(destructive);
            }
            entries.AddRange(buttons);
            string answer = UserDialogs.ActionSheetAnswers.Count > 0 ? UserDialogs.ActionSheetAnswers.Dequeue() : cancel;
            UserDialogs.Show("action sheet: " + title + " [" + string.Join(" | ", entries) + "] -> " + answer);
            return Task.FromResult(answer);
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            _loading = true;
            UserDialogs.Show(string.IsNullOrEmpty(title) ? "loading" : "loading: " + title);
        }

        public void HideLoading()
        {
            if (_loading)
            {
                _loading = false;
                UserDialogs.Show("loading hidden");
            }
        }

        /// <summary>
        /// The app calls this only as Loading().Hide(): the phone has one loading indicator, so
        /// the handle is that indicator, shown if it is not yet.
        /// </summary>
        public IProgressDialog Loading()
        {
            if (!_loading)
            {
                ShowLoading();
            }
            return this;
        }

        void IProgressDialog.Hide()
        {
            HideLoading();
        }

        private static string WithTitle(string title, string message)
        {
            return string.IsNullOrEmpty(title) ? message : title + ": " + message;
        }
    }
}
