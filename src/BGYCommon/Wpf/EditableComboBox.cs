/*
 * An editable ComboBox whose items use a template built in code: each item shows its text with a
 * non-focusable delete button on the right. Through bindings, the button takes its Command and Tag
 * from the nearest enclosing EditableComboBox and passes itself as the command parameter, so the
 * handler can read the Tag to tell which box was used and the button's DataContext to tell which
 * item. When the box loses keyboard focus, LostFocusCommand runs with the box itself as parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace BGYCommon
{
    /// <summary>
    /// 可编辑的下拉框：每项带删除按钮（按钮的 Tag 取下拉框的 Tag，点击时以按钮为参数执行 ButtonClickCommand），
    /// 失去键盘焦点时以下拉框为参数执行 LostFocusCommand
    /// </summary>
    public class EditableComboBox : ComboBox
    {
        public static readonly DependencyProperty ButtonClickCommandProperty =
            DependencyProperty.Register(nameof(ButtonClickCommand), typeof(ICommand), typeof(EditableComboBox));

        public static readonly DependencyProperty LostFocusCommandProperty =
            DependencyProperty.Register(nameof(LostFocusCommand), typeof(ICommand), typeof(EditableComboBox));

        public EditableComboBox()
        {
            IsEditable = true;
            // The template is set as a local value in the constructor, so an ItemTemplate set
            // later on the instance replaces it.
            ItemTemplate = CreateItemTemplate();
        }

        public ICommand ButtonClickCommand
        {
            get { return (ICommand)GetValue(ButtonClickCommandProperty); }
            set { SetValue(ButtonClickCommandProperty, value); }
        }

        public ICommand LostFocusCommand
        {
            get { return (ICommand)GetValue(LostFocusCommandProperty); }
            set { SetValue(LostFocusCommandProperty, value); }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // This runs after the base handling, and nothing happens when no command is bound.
            LostFocusCommand?.Execute(this);
        }

        /// <summary>
        /// 项模板：右侧删除按钮“×”，左侧项文字
        /// </summary>
        private static DataTemplate CreateItemTemplate()
        {
            RelativeSource combo = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(EditableComboBox), 1);

            FrameworkElementFactory button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(DockPanel.DockProperty, Dock.Right);
            button.SetValue(ContentControl.ContentProperty, "×");
            button.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 0, 0));
            button.SetValue(Control.PaddingProperty, new Thickness(4, 0, 4, 0));
            // The button is not focusable, so clicking it does not take keyboard focus from the
            // box.
            button.SetValue(UIElement.FocusableProperty, false);
            button.SetBinding(FrameworkElement.TagProperty, new Binding(nameof(Tag)) { RelativeSource = combo });
            button.SetBinding(ButtonBase.CommandProperty, new Binding(nameof(ButtonClickCommand)) { RelativeSource = combo });
            // With Self as the source, the command parameter is the button, which carries both the
            // Tag and the item as its DataContext.
            button.SetBinding(ButtonBase.CommandParameterProperty, new Binding { RelativeSource = RelativeSource.Self });

            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            // An empty Binding shows the item itself, through ToString for items that are not
            // strings.
            text.SetBinding(TextBlock.TextProperty, new Binding());
            text.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

            // The button is added first and docked right, so the text, as the last child, fills
            // the remaining width.
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(button);
            panel.AppendChild(text);
            return new DataTemplate { VisualTree = panel };
        }
    }
}
