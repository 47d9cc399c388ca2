// Stand-in for AvalonEdit's TextDocument (AvalonEdit is not served here): the editor's text, with
// an event raised when it changes.
using System;

namespace ICSharpCode.AvalonEdit.Document
{
    public class TextDocument
    {
        private string text = string.Empty;

        public event EventHandler TextChanged;

        public string Text
        {
            get { return this.text; }
            set
            {
                if (this.text == (value ?? string.Empty))
                    return;
                this.text = value ?? string.Empty;
                this.TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
