// Stand-in for AvalonEdit's editor control (AvalonEdit is not served here): a plain editable text
// box whose text is kept in step with its Document, both ways. It does not colour the text.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : TextBox
    {
        public static readonly DependencyProperty DocumentProperty =
                DependencyProperty.Register(nameof(Document), typeof(TextDocument),
                typeof(TextEditor), new PropertyMetadata(null, OnDocumentChanged));

        public TextEditor()
        {
            this.AcceptsReturn = true;
            this.AcceptsTab = true;
            this.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        public TextDocument Document
        {
            get { return (TextDocument)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        /// <summary>
        /// Only stored: this stub never reads it, so setting a definition colours nothing, unlike
        /// AvalonEdit's editor, which applies it to the displayed text.
        /// </summary>
        public IHighlightingDefinition SyntaxHighlighting { get; set; }

        private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextEditor editor = (TextEditor)d;
            if (e.OldValue is TextDocument oldDocument)
                oldDocument.TextChanged -= editor.OnDocumentTextChanged;
            if (e.NewValue is TextDocument newDocument)
                newDocument.TextChanged += editor.OnDocumentTextChanged;
            editor.OnDocumentTextChanged(editor, EventArgs.Empty);
        }

        private void OnDocumentTextChanged(object sender, EventArgs e)
        {
            string text = this.Document?.Text ?? string.Empty;
            if (this.Text != text)
                this.Text = text;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (this.Document != null)
                this.Document.Text = this.Text;
        }
    }
}
