/*
 * Loads a syntax highlighting definition for the editor, wires the window to its view model, and
 * filters keystrokes in the tone number field.
 */
#pragma warning disable CA1822, SYSLIB1054

using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Xml;

namespace SuperComposerGUI;

/// <summary>
/// MainWindow.xaml の相互作用ロジック
/// </summary>
public partial class MainWindow
{
    public MainWindow()
    {
        IHighlightingDefinition definition;
        // The definition file is read by relative path, so it resolves against the process working
        // directory.
        using (XmlReader reader = new XmlTextReader(new StreamReader("syntax.xshd")))
        {
            definition = HighlightingLoader.Load(reader, HighlightingManager.Instance);
        }
        HighlightingManager.Instance.RegisterHighlighting("SPRT", new[] { ".SPRT" }, definition);


        InitializeComponent();
        this.DataContext = new MainWindowViewModel();

        // Must follow InitializeComponent, which creates TextEditor.
        TextEditor.SyntaxHighlighting = definition;
    }

    private void UIElement_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        //数値以外を弾く
        var regex = new Regex("[^0-9.-]+");
        var testText = this.ToneNumber.Text + e.Text;
        // Setting Handled rejects the keystroke: "12" plus "a" matches the pattern and is blocked,
        // while "-1." plus "5" passes.
        e.Handled = regex.IsMatch(testText);
    }
}
