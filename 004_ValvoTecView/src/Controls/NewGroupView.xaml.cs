/*
 * Restricts typed group names to ASCII letters, digits, dots, underscores and hyphens by marking
 * preview text input that contains anything else as handled.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace ValvoTec.View.Controls;

/// <summary>
/// NewGroupView.xaml 的交互逻辑
/// </summary>
public partial class NewGroupView
{
    public NewGroupView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// 分组名称过滤特殊字符
    /// </summary>
    private static bool IsTextAllowed(string text)
    {
        var regex = new Regex("^[a-zA-Z0-9._-]+$");
        // True means the text is rejected, e.g. "ab#".
        return !regex.IsMatch(text);
    }

    private void deviceGroupName_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        e.Handled = IsTextAllowed(e.Text);
    }
}
