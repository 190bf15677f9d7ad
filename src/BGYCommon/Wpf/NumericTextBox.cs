/*
 * A text box that accepts only the digits 0–9 from typing and pasting, with the input method
 * switched off. Typed text is filtered before it reaches the box, and pasted text is rejected as a
 * whole. When focus leaves, a value outside [MinValue, MaxValue] is clamped to the nearer bound.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BGYCommon
{
    /// <summary>
    /// 只能输入数字的文本框；失去焦点时把超出 [MinValue, MaxValue] 的值改为边界值
    /// </summary>
    public class NumericTextBox : TextBox
    {
        public NumericTextBox()
        {
            InputMethod.SetIsInputMethodEnabled(this, false);
            DataObject.AddPastingHandler(this, OnPasting);
        }

        public double MinValue { get; set; }

        public double MaxValue { get; set; } = double.MaxValue;

        private static bool IsDigits(string text)
        {
            // An empty string counts as digits, because All is true on an empty sequence.
            return text.All(c => c >= '0' && c <= '9');
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !IsDigits(e.Text);
            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// 空格不经过 TextInput，单独挡掉
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            // Data that is not text, or text with any non-digit, cancels the whole paste.
            if (!(e.DataObject.GetData(typeof(string)) is string text) || !IsDigits(text))
            {
                e.CancelCommand();
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Empty or unparseable text is left as it is. With MinValue 5 and MaxValue 100, the
            // text 250 becomes 100.
            if (double.TryParse(Text, out double value) && (value < MinValue || value > MaxValue))
            {
                Text = Math.Max(MinValue, Math.Min(MaxValue, value)).ToString();
            }
        }
    }
}
