using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ixvevo.OBVIZA.VELLANEX.Console
{
    /// <summary>
    /// Interaction logic for VellanexConsoleView.xaml
    /// </summary>
    public partial class VellanexConsoleView : UserControl
    {
        public VellanexConsoleView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Allows user to use only numbers to input in text boxes.
        /// </summary>
        private void NumbersOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Get the last char they input, then check it is digit or not
            if (!char.IsDigit(e.Text, e.Text.Length - 1))
            {
                // Marking the event handled cancels the input, so the text box never receives a
                // character that is not a digit. Only the last character of the composed text is
                // checked.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs on every size change of the view, so the spacer follows the window width.
        /// </summary>
        private void VellanexConsoleView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // resize empty panel to fill the space left beside the buttons
            double remainingWidth = WrapPanelForButtons.ActualWidth - CancelButton.ActualWidth - SubmitButton.ActualWidth - DefaultButton.ActualWidth
                                    - 20;
            // start expend empty panel width to remainingWidth
            if (remainingWidth > 10)
            {
                // The spacer takes what remains when more than 10 units do; otherwise it shrinks
                // to nothing. Example: a 400-wide panel with three 100-wide buttons gives
                // 400-300-20 = 80.
                EmptyPanel.Width = remainingWidth;
            }
            else
            {
                EmptyPanel.Width = 0;
            }
        }
    }
}
