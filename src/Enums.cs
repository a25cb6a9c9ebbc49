namespace TerminalManager
{
    public class Enums
    {
        /// <summary>
        /// The same numbers as Entities.Enums.TerminalType under the names that the checkers and
        /// the uploader write into report folder names.
        /// </summary>
        public enum TerminalType
        {
            SERVER = 1,
            VSS = 2,
            POS = 3,
            MARKET_LITE = 5
        }
    }
}
