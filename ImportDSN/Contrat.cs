/*
 * Pairs a risk code with its rate, both held as strings.
 */
namespace ImportDSN
{
    public class Contrat
    {
        public string CodeRisqueTarificationAT;
        public string TauxRisqueTarificationAT;

    }
}
