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
    }
}
