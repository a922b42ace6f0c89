/*
 * Turns HTML-style anchor tags in a string into clickable links inside a TextBlock. Setting the
 * FormattedText attached property clears the block's Inlines and rebuilds them: text between tags
 * becomes Runs, and each tag becomes a styled Hyperlink. Clicking a link opens its URL through the
 * shell.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Windows.Media;

namespace ZenviVel.CustomComponent
{
    public class TextBlockExt : TextBlock
    {
        // Url match
        // http(s)://XXXX
        private static Regex hyperlink = new Regex(@"http[s]?://[^\s-]+", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        // html a link:
        // <a href="http://www.microsoft.com">Microsoft</a>
        private static Regex htmlHyperLinkRegex = new Regex("<a href=\"(http[s]?://[^\\s\"]+)\">(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// The property is attached, so it can be set on any TextBlock, not only a TextBlockExt.
        /// AffectsMeasure makes the layout measure the block again after it is rebuilt.
        /// </summary>
        public static readonly DependencyProperty FormattedTextProperty = DependencyProperty.RegisterAttached(
            "FormattedText",
            typeof(string),
            typeof(TextBlockExt),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure,
                                          FormattedTextPropertyChanged));

        public static void SetFormattedText(DependencyObject textBlock, string? value)
        {
            textBlock.SetValue(FormattedTextProperty, value);
        }

        public static string? GetFormattedText(DependencyObject textBlock)
        {
            return (string?)textBlock.GetValue(FormattedTextProperty);
        }

        private static void FormattedTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = d as TextBlock;
            if (textBlock == null)
                return;
            // A null value is treated as empty, so clearing the property leaves the block with no
            // inlines.
            string text = (string)e.NewValue ?? string.Empty;
            textBlock.Inlines.Clear();

            // Without an anchor the whole text becomes a single Run; empty text adds nothing.
            if (!htmlHyperLinkRegex.IsMatch(text))
            {
                if (!string.IsNullOrEmpty(text))
                {
                    textBlock.Inlines.Add(new Run(text));
                }

                return;
            }

            var lastPos = 0;
            var htmlLinks = htmlHyperLinkRegex.Matches(text);
            foreach (Match m in htmlLinks)
            {
                if (m.Index > lastPos)
                {
                    textBlock.Inlines.Add(new Run(text.Substring(lastPos, m.Index - lastPos)));
                }
                lastPos = m.Index + m.Length;

                var link = new Hyperlink();
                if (m.Groups.Count == 3)
                {
                    // Group 1 is the URL and group 2 is the link text, which is trimmed. The lazy
                    // .*? ends the text at the first closing tag. new Uri throws
                    // UriFormatException if the captured URL is not a valid absolute URI.
                    link.NavigateUri = new Uri(m.Groups[1].Value);
                    link.Inlines.Add(m.Groups[2].Value.Trim());
                    link.RequestNavigate += HyperLink_RequestNavigate;
                    // FindResource throws if the application has no resource with this key.
                    link.Style = Application.Current.FindResource("MessageDialogHyperLinkStyle") as Style;
                    textBlock.Inlines.Add(link);
                }
                else // not a hyper link
                {
                    textBlock.Inlines.Add(text.Substring(m.Index + m.Length));
                }
            }

            if (lastPos < text.Length)
            {
                textBlock.Inlines.Add(new Run(text.Substring(lastPos)));
            }
        }

        private static void HyperLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the OS open the URL with its default handler. Setting Handled
            // stops the event from routing further.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
