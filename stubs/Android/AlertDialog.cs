// Stands in for Android's Android.App.AlertDialog on the desktop: the dialog is printed to the
// console and a button is chosen by typing its text on standard input.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    public class AlertDialog
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;

        static readonly object consoleLock = new object();
        readonly Builder builder;

        AlertDialog(Builder builder)
        {
            this.builder = builder;
        }

        /// <summary>
        /// Prints the title, message and buttons, then reads lines until one names a button
        /// (trimmed, case-insensitive) and calls that button's handler. Returns at end of input.
        /// </summary>
        public void Show()
        {
            var buttons = new List<(string Text, EventHandler<DialogClickEventArgs> Handler, int Which)>();
            if (builder.positiveText != null)
            {
                buttons.Add((builder.positiveText, builder.positiveHandler, ButtonPositive));
            }
            if (builder.negativeText != null)
            {
                buttons.Add((builder.negativeText, builder.negativeHandler, ButtonNegative));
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
                        button.Handler?.Invoke(this, new DialogClickEventArgs(button.Which));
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
                Context = context;
            }

            public Context Context { get; }
            public bool Cancelable { get; private set; } = true;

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

            public Builder SetCancelable(bool cancelable)
            {
                Cancelable = cancelable;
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
