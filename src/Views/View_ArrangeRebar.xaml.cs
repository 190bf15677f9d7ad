/*
 * Code-behind for the arrange-rebar dialog: it only closes the window and passes list selection
 * changes to the view model's command.
 */
using BGYCommon;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ViewModels;
namespace Views
{
    /// <summary>
    /// Interaction logic for View_ArrangeRebar.xaml
    /// </summary>
    public partial class View_ArrangeRebar : WindowsBaseView
    {
        public View_ArrangeRebar() : base(null)
        {
            InitializeComponent();
        }
        private void Btn_Cancel(object sender, RoutedEventArgs e)
        {
            // Cancel and Escape both set DialogResult to true, so the caller cannot tell the two
            // apart from that value.
            DialogResult = true;
            Close();
        }
        private void WindowsBaseView_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key==Key.Escape)
            {
                DialogResult = true;
                Close();
            }
        }
        /// <summary>
        /// 切换钢筋类型：ListBoxSelectedItem 已由绑定更新，执行视图模型的切换命令
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as ViewModel_ArrangeRebar)?.ListBoxSelectionChangedCommand.Execute(null);
        }
    }
}
