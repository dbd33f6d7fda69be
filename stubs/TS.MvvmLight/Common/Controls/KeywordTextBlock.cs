// Stand-in for the maker's TS.MvvmLight library: a text block whose keyword is a clickable link.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TS.MvvmLight.Common.Controls
{
    /// <summary>
    ///     Argument of <see cref="KeywordTextBlock.KeywordClick" />.
    /// </summary>
    public class KeywordRoutedEventArgs : RoutedEventArgs
    {
        internal KeywordRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }
    }

    /// <summary>
    ///     Handler of <see cref="KeywordTextBlock.KeywordClick" />.
    /// </summary>
    public delegate void KeywordRoutedEventHandler(object sender, KeywordRoutedEventArgs e);

    /// <summary>
    ///     Shows <see cref="ContentText" />; the first occurrence of <see cref="Keyword" /> is a link that raises <see cref="KeywordClick" />.
    /// </summary>
    public class KeywordTextBlock : TextBlock
    {
        public static readonly RoutedEvent KeywordClickEvent = EventManager.RegisterRoutedEvent(
            nameof(KeywordClick), RoutingStrategy.Bubble, typeof(KeywordRoutedEventHandler), typeof(KeywordTextBlock));

        public static readonly DependencyProperty KeywordProperty = DependencyProperty.Register(
            nameof(Keyword), typeof(string), typeof(KeywordTextBlock), new PropertyMetadata(null, (d, _) => ((KeywordTextBlock)d).Build()));

        public static readonly DependencyProperty ContentTextProperty = DependencyProperty.Register(
            nameof(ContentText), typeof(string), typeof(KeywordTextBlock), new PropertyMetadata(null, (d, _) => ((KeywordTextBlock)d).Build()));

        /// <summary>
        ///     Raised when the keyword link is clicked.
        /// </summary>
        public event KeywordRoutedEventHandler KeywordClick
        {
            add => AddHandler(KeywordClickEvent, value);
            remove => RemoveHandler(KeywordClickEvent, value);
        }

        /// <summary>
        ///     The part of <see cref="ContentText" /> shown as a link.
        /// </summary>
        public string Keyword
        {
            get => (string)GetValue(KeywordProperty);
            set => SetValue(KeywordProperty, value);
        }

        /// <summary>
        ///     The whole text.
        /// </summary>
        public string ContentText
        {
            get => (string)GetValue(ContentTextProperty);
            set => SetValue(ContentTextProperty, value);
        }

        /// <summary>
        ///     Rebuilds the inlines: the text with its first keyword as a link.
        /// </summary>
        private void Build()
        {
            Inlines.Clear();
            var text = ContentText ?? string.Empty;
            var index = string.IsNullOrEmpty(Keyword) ? -1 : text.IndexOf(Keyword, System.StringComparison.Ordinal);
            if (index < 0)
            {
                Inlines.Add(new Run(text));
                return;
            }

            Inlines.Add(new Run(text.Substring(0, index)));
            var link = new Hyperlink(new Run(Keyword));
            link.Click += (_, _) => RaiseEvent(new KeywordRoutedEventArgs(KeywordClickEvent));
            Inlines.Add(link);
            Inlines.Add(new Run(text.Substring(index + Keyword.Length)));
        }
    }
}
