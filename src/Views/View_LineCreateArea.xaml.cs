/*
 * Collects a fill style and a width from 1 to 10000 for creating an area from lines. Both buttons
 * validate the width the same way, record in IsPick which one was pressed, and hide the window
 * rather than close it, so the caller can still read its values. Escape and WindowBtnCommand
 * instead close the window with DialogResult true.
 */
using BGYCommon;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Views
{
    /// <summary>
    /// Interaction logic for View_LineCreateArea.xaml
    /// </summary>
    public partial class View_LineCreateArea : WindowsBaseView
    {
        public bool IsPick { get; set; }
        public View_LineCreateArea(List<string> fillStyles):base(null)
        {
            InitializeComponent();
            FillStyle.ItemsSource = fillStyles;
            // Selects the first style, or nothing if the list is empty; fillStyles must not be
            // null, because FirstOrDefault throws on null.
            FillStyle.SelectedItem = fillStyles.FirstOrDefault();
            FillWidth.MaxValue= 10000;
            FillWidth.MinValue = 1;
            WindowBtnCommand = new WindowBtnCommand() { DoAction = a =>
             {
                 DialogResult = true;
                 Close();
             } };
        }

        private void WindowsBaseView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                DialogResult = true;
                Close();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            int width;
            // Rejects text that is not a whole number, such as empty text, "2.5" or a value beyond
            // the int range, and values outside 1..10000 such as 0 or 10001; the window stays
            // open.
            if (!int.TryParse(FillWidth.Text, out width) || width < 1 || width > 10000)
            {
                new BGYCommon.Dialog("仅可输入1~10000之间的正整数。", "提示").ShowDialog();
            }
            else
            {
                IsPick = false;
                Hide();
            }
          
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            int width;
            if (!int.TryParse(FillWidth.Text, out width) || width < 1 || width > 10000)
            {
                new BGYCommon.Dialog("仅可输入1~10000之间的正整数。", "提示").ShowDialog();
            }
            else
            {
                // True marks this button; the other button sets false.
                IsPick = true;
                Hide();
            }
        }

        private void FillWidth_KeyDown(object sender, KeyEventArgs e)
        {
            // Blocks both minus keys so a negative sign cannot be typed.
            if (e.Key == Key.Subtract || e.Key == Key.OemMinus) e.Handled = true;
        }
    }
}
