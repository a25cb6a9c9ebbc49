namespace TerminalManager.Entities.Enums
{
    /// <summary>
    /// Terminal types as the installation form shows them; the names fill the type box and the
    /// numbers are written to Configuration.xml. There is no 4.
    /// </summary>
    public enum TerminalType
    {
        Server = 1,
        POSServer = 2,
        POS = 3,
        CirmsPOS = 5
    }
}
