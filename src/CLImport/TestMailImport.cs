namespace CLImport
{
    /// <summary>
    /// Mail import of the mailer; the program only creates it.
    /// </summary>
    public class TestMailImport
    {
    }
}
