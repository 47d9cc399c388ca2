#nullable enable

namespace SuperComposerGUI;

/// <summary>
/// App.xaml の相互作用ロジック
/// </summary>
public partial class App
{
}
