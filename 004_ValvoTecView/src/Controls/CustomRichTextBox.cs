/*
 * Lets a binding fill a read-only rich text box: each new Text value clears the document and
 * rebuilds it from scratch.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ValvoTec.View.Controls
{
    /// <summary>
    /// A read-only RichTextBox whose Text can be bound; each line of the text is a paragraph.
    /// </summary>
    public class CustomRichTextBox : RichTextBox
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(CustomRichTextBox),
            new PropertyMetadata(null, (d, e) => ((CustomRichTextBox)d).ShowText((string)e.NewValue)));

        public CustomRichTextBox()
        {
            IsReadOnly = true;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private void ShowText(string text)
        {
            Document.Blocks.Clear();
            // Null shows one empty paragraph. Splitting on \n and trimming \r handles both line
            // end styles, so "a\r\nb" gives paragraphs a and b.
            foreach (string line in (text ?? "").Split('\n'))
            {
                Document.Blocks.Add(new Paragraph(new Run(line.TrimEnd('\r'))));
            }
        }
    }
}
