// Stands in for XLabs.Forms' HyperLinkLabel (XLabs.Forms is not served here): a label that opens its link when tapped.
using System;
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
    public class HyperLinkLabel : Label
    {
        public static readonly BindableProperty NavigateUriProperty =
            BindableProperty.Create(nameof(NavigateUri), typeof(string), typeof(HyperLinkLabel));

        public static readonly BindableProperty SubjectProperty =
            BindableProperty.Create(nameof(Subject), typeof(string), typeof(HyperLinkLabel));

        public HyperLinkLabel()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OpenNavigateUri) });
        }

        public string NavigateUri
        {
            get => (string)GetValue(NavigateUriProperty);
            set => SetValue(NavigateUriProperty, value);
        }

        /// <summary>
        /// The subject of a mail link (mailto:).
        /// </summary>
        public string Subject
        {
            get => (string)GetValue(SubjectProperty);
            set => SetValue(SubjectProperty, value);
        }

        void OpenNavigateUri()
        {
            if (string.IsNullOrEmpty(NavigateUri))
                return;

            var uri = NavigateUri;
            if (uri.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(Subject))
                uri += "?subject=" + Uri.EscapeDataString(Subject);
            Device.OpenUri(new Uri(uri));
        }
    }
}
