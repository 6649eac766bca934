namespace SeeConnector.Cryptography
{
    /// <summary>
    ///     This interface allows you to provide cryptage and data decryptage functions <br />
    ///     Cette interface permet de fournir des fonction de cryptage et de décryptage de données
    /// </summary>
    public interface ICryptageDecryptage
    {
        /// <summary>
        /// Input and output are strings; DecrypteData must accept what CrypteData returns.
        /// </summary>
        string CrypteData(string Data);

        string DecrypteData(string Data);
    }
}
