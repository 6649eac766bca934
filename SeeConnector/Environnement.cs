namespace SeeConnector
{
    public enum Environnement
    {
        /// <summary>
        /// Explicit values start at 1, so default(Environnement), 0, matches no member.
        /// </summary>
        prod = 1,       //API en production
        preprod = 2     //API en test
    }
}
