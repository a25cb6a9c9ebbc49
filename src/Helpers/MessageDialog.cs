/*
 * Constant captions and one message text, shared by the dialogs so that they use the same wording.
 */
namespace TerminalManager.Helpers
{
    /// <summary>
    /// Captions and messages shared by the dialogs.
    /// </summary>
    public static class MessageDialog
    {
        public const string FileNotFound = "File Not Found";
        public const string FileError = "File Error";
        public const string DirectoryNotFound = "Directory Not Found";
        public const string InvalidPath = "Invalid Path";
        public const string ConnectionError = "Connection Error";
        /// <summary>
        /// A message text rather than a caption: pass it as the text argument.
        /// </summary>
        public const string IncompleteValues = "Please fill in all required fields.";
    }
}
