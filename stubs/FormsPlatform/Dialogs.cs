// Stand-in for the phone platform: the phone's alert and action-sheet dialogs. Each one is written
// to the console, kept in FormsPlatform.Alerts, and answered with the next entry of
// FormsPlatform.Answers; with nothing queued, as if the person pressed cancel.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace RallaTec.Platform
{
    /// <summary>A dialog the app showed, and the button the stand-in pressed.</summary>
    public class AlertRecord
    {
        /// <summary>"Alert" or "ActionSheet".</summary>
        public string Kind { get; set; }

        public string Title { get; set; }

        /// <summary>The alert's message; null for an action sheet.</summary>
        public string Message { get; set; }

        /// <summary>Every button in the order shown: an alert's accept (if any) and cancel; an
        /// action sheet's entries, then its destruction and cancel (where given).</summary>
        public IReadOnlyList<string> Buttons { get; set; }

        /// <summary>The button pressed (null when an action sheet had no cancel button).</summary>
        public string Answer { get; set; }

        public override string ToString()
        {
            return string.Format("[{0}] {1}: {2} [{3}] -> {4}", Kind, Title, Message, string.Join(" | ", Buttons), Answer);
        }
    }

    internal static class Dialogs
    {
        // MessagingCenter keeps subscribers weakly, so this object lives as long as the process.
        private static readonly object Subscriber = new object();
        private static bool _subscribed;

        public static void Subscribe()
        {
            if (_subscribed)
            {
                return;
            }
            _subscribed = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, "Xamarin.SendAlert", OnAlert);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, "Xamarin.ShowActionSheet", OnActionSheet);
        }

        private static void OnAlert(Page page, AlertArguments arguments)
        {
            var buttons = new List<string>();
            if (arguments.Accept != null)
            {
                buttons.Add(arguments.Accept);
            }
            buttons.Add(arguments.Cancel);
            // An alert with one button has only one answer, so it takes nothing from the queue.
            string answer = arguments.Cancel;
            if (arguments.Accept != null && FormsPlatform.Answers.TryDequeue(out var queued))
            {
                answer = queued;
            }
            bool accepted = arguments.Accept != null && answer == arguments.Accept;
            Record(new AlertRecord
            {
                Kind = "Alert",
                Title = arguments.Title,
                Message = arguments.Message,
                Buttons = buttons,
                Answer = accepted ? arguments.Accept : arguments.Cancel
            });
            UiDispatcher.Post(() => arguments.SetResult(accepted));
        }

        private static void OnActionSheet(Page page, ActionSheetArguments arguments)
        {
            var buttons = (arguments.Buttons ?? Enumerable.Empty<string>()).ToList();
            if (arguments.Destruction != null)
            {
                buttons.Add(arguments.Destruction);
            }
            if (arguments.Cancel != null)
            {
                buttons.Add(arguments.Cancel);
            }
            string answer = arguments.Cancel;
            if (FormsPlatform.Answers.TryDequeue(out var queued))
            {
                answer = queued;
            }
            Record(new AlertRecord
            {
                Kind = "ActionSheet",
                Title = arguments.Title,
                Buttons = buttons,
                Answer = answer
            });
            UiDispatcher.Post(() => arguments.SetResult(answer));
        }

        private static void Record(AlertRecord alert)
        {
            Console.WriteLine(alert);
            FormsPlatform.AddAlert(alert);
        }
    }
}
