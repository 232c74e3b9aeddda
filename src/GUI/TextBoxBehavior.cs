/*
 * An attached boolean property for TextBox. Setting it to true selects all the text whenever the
 * box gets focus, and setting it to false removes the same two handlers. A mouse press on an
 * unfocused box is swallowed and focus is given explicitly. The press therefore can't place the
 * caret and clear the selection that GotFocus just made.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Resources;

namespace GUI
{
    class TextBoxBehavior
    {
        public static readonly DependencyProperty SelectOnFocusProperty = DependencyProperty.RegisterAttached(EncodedStrings.Text41(), typeof(bool), typeof(TextBoxBehavior), new UIPropertyMetadata(false, SelectAllOnFocusChanged));

        public static bool GetSelectOnFocus(TextBox textBox)
        {
            return (bool)textBox.GetValue(SelectOnFocusProperty);
        }

        public static void SetSelectOnFocus(TextBox textBox, bool value)
        {
            textBox.SetValue(SelectOnFocusProperty, value);
        }

        /// <summary>
        /// Runs only when the value actually changes, so setting true twice does not add the
        /// handlers twice.
        /// </summary>
        private static void SelectAllOnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;
            if(textBox == null)
                return;

            if(!(e.NewValue is bool))
                return;

            if((bool)e.NewValue)
            {
                textBox.GotFocus += SelectAll;
                textBox.PreviewMouseDown += IgnoreMouseButton;
            } else {
                textBox.GotFocus -= SelectAll;
                textBox.PreviewMouseDown -= IgnoreMouseButton;
            }
        }

        private static void SelectAll(object sender, RoutedEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;
            if(textBox == null)
                return;

            textBox.SelectAll();
        }

        /// <summary>
        /// Only the press that brings focus is handled. Once keyboard focus is inside the box,
        /// clicks pass through so the caret can be placed normally.
        /// </summary>
        static void IgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as TextBox;
            if(textBox == null || textBox.IsKeyboardFocusWithin)
                return;

            e.Handled = true;
            textBox.Focus();
        }
    }
}
