/*
 * Keeps the employees of one establishment in order and pushes establishment-level values onto
 * each of them: the establishment code, the rate index and the social contracts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ImportDSN
{
    public class ListFichePersonnel
    {
        private List<FichePersonnel> FListFichePersonnel = new List<FichePersonnel>();

        public void PropageCodeEtablissementAuSalarie(string aCodeEtab)
        {
            for (int y = 0; y < Count(); y++)
            {
                FListFichePersonnel[y].FEtablissement.FCodeEtab = aCodeEtab;
            }
        }

        /// <summary>
        /// For each employee, picks the first entry whose code equals the contract's code and whose
        /// rate, parsed by StrToDoubleMultiLanguage with null read as "0", equals the contract's
        /// parsed rate. It stores that entry's FIndice as a string in FDeclaratif.IndiceTauxAt.
        /// Example: an employee rate of null matches an entry whose rate is "0". First throws
        /// InvalidOperationException when no entry matches, so the list must hold every employee's
        /// pair.
        /// </summary>
        public void PropageTauxAuxSalaries(List<TarificationAT> aListTauxAT)
        {
            int y = 0;
            while (y < Count())
            {
                int myindice = aListTauxAT.Where(
                    MyElementTarificationAT => MyElementTarificationAT.FCodeRisque == FListFichePersonnel[y].FContrat.CodeRisqueTarificationAT
                    && FonctionGenerale.StrToDoubleMultiLanguage((MyElementTarificationAT.FTauxRisque == null ? "0" : MyElementTarificationAT.FTauxRisque)) == FonctionGenerale.StrToDoubleMultiLanguage((FListFichePersonnel[y].FContrat.TauxRisqueTarificationAT == null ? "0" : FListFichePersonnel[y].FContrat.TauxRisqueTarificationAT))
                    ).Select(
                                 MyElementTarificationAT => MyElementTarificationAT.FIndice
                    ).First();
                FListFichePersonnel[y].FDeclaratif.IndiceTauxAt = myindice.ToString();
                y++;
            }
        }

        public void Add(FichePersonnel aFichePersonnel)
        {
            FListFichePersonnel.Add(aFichePersonnel);
        }
        public FichePersonnel GetFichePersonnel(int aIndex)
        {
            return FListFichePersonnel[aIndex];
        }
        public int Count()
        {
            return FListFichePersonnel.Count();
        }
        
        public void PropageContratSociaux(ContratSocialSalarie aContratSocial)
        {
			// Contrats sociaux d'un établissement.
			for (int y = 0; y < Count(); y++)
            {
                GetFichePersonnel(y).FListContratSociaux.Propage(aContratSocial);
            }
		}
    }
}
