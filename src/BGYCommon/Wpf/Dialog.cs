/*
 * A message box built in code: a wrapping text block above one centred OK button. Passing null to
 * the base makes Revit's main window its owner.
 */
using System.Windows;
using System.Windows.Controls;

namespace BGYCommon
{
    /// <summary>
    /// 提示框：一段文字与“确定”按钮
    /// </summary>
    public class Dialog : WindowsBaseView
    {
        public Dialog(string message, string title) : base(null)
        {
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = false;

            // IsDefault and IsCancel are both set, so Enter and Esc each click the button and
            // close the dialog.
            Button ok = new Button
            {
                Content = "确定",
                Width = 80,
                Margin = new Thickness(0, 0, 0, 12),
                HorizontalAlignment = HorizontalAlignment.Center,
                IsDefault = true,
                IsCancel = true,
            };
            ok.Click += (sender, e) => Close();

            StackPanel panel = new StackPanel { MinWidth = 240 };
            panel.Children.Add(new TextBlock
            {
                Text = message,
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 400,
                Margin = new Thickness(20),
            });
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
