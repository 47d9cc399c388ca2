/*
 * A TextBox behavior whose bindable AppendLine string is added to the box as a new line on each
 * change, with the view following the end only when its last line was already in view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace LogWindow.Behaviors
{
    public class AppendLineToTextBoxBehavior : Behavior<TextBox>
    {
        public static readonly DependencyProperty AppendLineProperty =
                DependencyProperty.Register(nameof(AppendLine), typeof(string),
                typeof(AppendLineToTextBoxBehavior), new PropertyMetadata(string.Empty, OnAppendLineChanged));

        private static void OnAppendLineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Null values are skipped, so a source can reset to null between messages; the change
            // callback runs only on a new value, so the same string set twice in a row is appended
            // once.
            if (e.NewValue is not string newText)
                return;

            if (d is not AppendLineToTextBoxBehavior behavior)
                return;

            TextBox textBox = behavior.AssociatedObject;
            // Checked before appending, because the added text grows ExtentHeight and would make a
            // view that sat at the bottom look scrolled up.
            bool scrollToEnd = IsLastLineVisible(textBox);

            textBox.AppendText(newText);
            textBox.AppendText(Environment.NewLine);

            if (scrollToEnd)
                textBox.ScrollToEnd();
        }

        public static bool IsLastLineVisible(TextBox textBox)
        {
            // True when all the text fits, or when the viewport's bottom is within 0.1 of the
            // extent's bottom, which allows for rounding: extent 500, offset 300 and viewport 200
            // give 0.
            return textBox.ExtentHeight <= textBox.ViewportHeight ||
                    textBox.ExtentHeight - (textBox.VerticalOffset + textBox.ViewportHeight) <= 0.1;
        }

        public string AppendLine
        {
            get { return (string)GetValue(AppendLineProperty); }
            set { SetValue(AppendLineProperty, value); }
        }
    }
}
