using Caliburn.Micro;

namespace ixvevo.OBVIZA.CPR.Console
{
    /// <summary>
    /// Displays a given block of text in a modal window with a close action.
    /// </summary>
    public sealed class FormattedTextViewModel : Screen
    {
        private readonly IWindowManager m_WindowManager;

        public string FormattedText { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="windowManager">A IWindowManager</param>
        /// <param name="formattedText">The text to be formatted for display</param>
        public FormattedTextViewModel(IWindowManager windowManager, string formattedText)
        {
            m_WindowManager = windowManager;
            // Shown as given; nothing here changes the text.
            this.FormattedText = formattedText;
        }

        /// <summary>
        /// Closes the window
        /// </summary>
        public void Close()
        {
            TryClose();
        }

        /// <summary>
        /// Show the window
        /// </summary>
        public void ShowDialog()
        {
            m_WindowManager.ShowDialog(this);
        }
    }
}
