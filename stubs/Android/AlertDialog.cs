// Stands in for Android's Android.App.AlertDialog on the desktop: the dialog is printed to the
// console and a button is chosen by typing its text on standard input.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    public class AlertDialog
    {
        static readonly object consoleLock = new object();
        readonly Builder builder;

        AlertDialog(Builder builder)
        {
            this.builder = builder;
        }

        /// <summary>
        /// On Android, Show returns at once and the dialog appears on screen. This stub prints the
        /// dialog and blocks, reading console lines until one matches a button's text; at end of
        /// input no handler runs.
        /// </summary>
        public void Show()
        {
            var buttons = new List<(string Text, EventHandler<DialogClickEventArgs> Handler)>();
            if (builder.positiveText != null)
            {
                buttons.Add((builder.positiveText, builder.positiveHandler));
            }
            if (builder.negativeText != null)
            {
                buttons.Add((builder.negativeText, builder.negativeHandler));
            }
            lock (consoleLock)
            {
                Console.WriteLine("[AlertDialog] " + builder.title);
                Console.WriteLine(builder.message);
                Console.WriteLine("Buttons: " + string.Join(" | ", buttons.ConvertAll(b => b.Text)));
            }
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                foreach (var button in buttons)
                {
                    if (string.Equals(line.Trim(), button.Text, StringComparison.OrdinalIgnoreCase))
                    {
                        button.Handler?.Invoke(this, new DialogClickEventArgs());
                        return;
                    }
                }
            }
        }

        public class Builder
        {
            internal string title, message, positiveText, negativeText;
            internal EventHandler<DialogClickEventArgs> positiveHandler, negativeHandler;

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                positiveText = text;
                positiveHandler = handler;
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                negativeText = text;
                negativeHandler = handler;
                return this;
            }

            /// <summary>
            /// Ignored here; on Android this sets whether the dialog can be cancelled.
            /// </summary>
            public Builder SetCancelable(bool cancelable)
            {
                return this;
            }

            public AlertDialog Create()
            {
                return new AlertDialog(this);
            }

            public AlertDialog Show()
            {
                AlertDialog dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}
