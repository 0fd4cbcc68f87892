/*
 * Helpers that show message boxes captioned with a shared title and check file names. AppTitle is
 * static, so whichever caller sets it last sets the caption for every later dialog.
 */
using System;
using System.Windows.Forms;

namespace MSG2AlfrescoAddIn
{
    public class Utils
    {
        /// <summary>
        /// Starts the caption as an empty string, so message boxes never get a null title before a
        /// caller sets one.
        /// </summary>
        static Utils()
        {
            AppTitle = "";
        }

        // Checks that the file name contains no invalid characters
        public static bool IsValidFileName(string fileName)
        {
            char[] invalidPathChars = System.IO.Path.GetInvalidFileNameChars();
            // Returns true only when none of the platform's invalid file-name characters occurs. A
            // null fileName throws, because IndexOfAny is called on it.
            return fileName.IndexOfAny(invalidPathChars) < 0;
        }

        // Applications title to be displayed for messages
        public static string AppTitle { get; set; }

        // Displays message
        public static void DisplayMessage(string message)
        {
            MessageBox.Show(message, AppTitle);
        }

        // Displays error message
        public static void DisplayError(string error, Exception ex)
        {
            string text = error;
            // Walks the InnerException chain from the outermost exception inward and puts each
            // message on its own line. For example, "Upload failed" with an exception whose inner
            // message is "timeout" shows "Upload failed", then "timeout". A null ex shows error
            // alone.
            while (ex != null)
            {
                text = text + "\r\n" + ex.Message;
                ex = ex.InnerException;
            }
            MessageBox.Show(text, AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        // Prompts with yes/no message
        public static bool AskYesNo(string question)
        {
            DialogResult response = MessageBox.Show(question, AppTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            // Only a Yes answer returns true.
            return (response == DialogResult.Yes);
        }
    }
}
