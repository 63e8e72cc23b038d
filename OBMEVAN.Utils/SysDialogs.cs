/*
 * Shows modal message boxes whose caption is looked up in the language table by a fixed key, with
 * the code's own caption used when the table has no text for it. The icon marks the message as an
 * error, a warning or a question.
 */
using System.Windows.Forms;
using OBMEVAN.ConfigManager;

namespace OBMEVAN.Utils
{
    public static class SysDialogs
    {
        public static void ShowErrorMessage(string message)
        {
            MessageBox.Show(message, ShowMsgInfos.GetInfo("SysDialogsError", "错误"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowWarningMessage(string message)
        {
            MessageBox.Show(message, ShowMsgInfos.GetInfo("SysDialogsWarning", "警告"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Asks a question and answers the button pressed.
        /// </summary>
        public static DialogResult ShowQuestionMessage(string message, MessageBoxButtons buttons)
        {
            // Only this dialog lets the caller choose the buttons and read back which one was
            // pressed.
            return MessageBox.Show(message, ShowMsgInfos.GetInfo("SysDialogsQuestion", "提示"), buttons, MessageBoxIcon.Question);
        }
    }
}
