// Stand-in for the maker's TS.MvvmLight library: a text block whose keyword is a clickable link.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TS.MvvmLight.Common.Controls
{
    public class KeywordRoutedEventArgs : RoutedEventArgs
    {
        public KeywordRoutedEventArgs(RoutedEvent routedEvent, string keyword) : base(routedEvent)
        {
            Keyword = keyword;
        }

        public string Keyword { get; }
    }

    public delegate void KeywordRoutedEventHandler(object sender, KeywordRoutedEventArgs e);

    /// <summary>
    ///     Shows <see cref="Text" />; the first occurrence of <see cref="Keyword" /> is a link that raises <see cref="KeywordClick" />.
    /// </summary>
    public class KeywordTextBlock : TextBlock
    {
        public static readonly RoutedEvent KeywordClickEvent = EventManager.RegisterRoutedEvent(
            nameof(KeywordClick), RoutingStrategy.Bubble, typeof(KeywordRoutedEventHandler), typeof(KeywordTextBlock));

        public static readonly DependencyProperty KeywordProperty = DependencyProperty.Register(
            nameof(Keyword), typeof(string), typeof(KeywordTextBlock), new PropertyMetadata(null, (d, _) => ((KeywordTextBlock)d).Build()));

        public static readonly DependencyProperty ContentTextProperty = DependencyProperty.Register(
            nameof(ContentText), typeof(string), typeof(KeywordTextBlock), new PropertyMetadata(null, (d, _) => ((KeywordTextBlock)d).Build()));

        public event KeywordRoutedEventHandler KeywordClick
        {
            add => AddHandler(KeywordClickEvent, value);
            remove => RemoveHandler(KeywordClickEvent, value);
        }

        public string Keyword
        {
            get => (string)GetValue(KeywordProperty);
            set => SetValue(KeywordProperty, value);
        }

        public string ContentText
        {
            get => (string)GetValue(ContentTextProperty);
            set => SetValue(ContentTextProperty, value);
        }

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
            link.Click += (_, _) => RaiseEvent(new KeywordRoutedEventArgs(KeywordClickEvent, Keyword));
            Inlines.Add(link);
            Inlines.Add(new Run(text.Substring(index + Keyword.Length)));
        }
    }
}
