/*
 * Numeric error codes grouped by area: server, Autosync and POS. The values restart at 1 in each
 * enum, so the same number means different things in each area.
 */
namespace TerminalManager.API
{
    public class ErrorCodes
    {
        public enum Server
        {
            MissingConfig = 1,
            BranchIdMismatch = 2
        }

        public enum Autosync
        {
            /// <summary>
            /// The hourly checker builds report codes by appending the value to "A000", so this
            /// becomes "A0001".
            /// </summary>
            AutosyncNotFound = 1,
            AutosyncNotOnStartUp = 2,
            AutosyncExeNotFound = 3,
            MissingSettings = 4,
            Offline = 5,
            BackupDirectoryNotFound = 6,
            ClientIdMismatch = 7
        }

        public enum POS
        {
            MissingSettings = 1,
            NoValueOnPOSSettings = 2,
            PtuInformationNotFound = 3,
            BranchIdMismatch = 4,
            TerminalNoMismatch = 5
        }
    }
}
