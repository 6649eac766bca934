/*
 * Holds one company with a single establishment, its collective agreements and its social
 * contracts, and writes them to the payroll database. UpdateInDb overwrites the company columns of
 * T_PSC, and the Maj methods push agreements, the establishment, employee records, AT pricing and
 * social contracts through ConnexionSql. MajEtablissement stores the establishment before reading
 * its code back and copying it to the employees. MajContratsSociaux reads that code from the
 * database again for each contract. Each contract gets the population codes collected from the
 * employee records before they are stored.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;



namespace ImportDSN
{
    public class Societe
    {

        /// <summary>
        /// Created with the object, so the Maj methods can reach the establishment and its employee
        /// list without a null check.
        /// </summary>
        public Etablissement FEtablissement = new Etablissement();

        public ListConventionCollective FListConventionCollective = new ListConventionCollective();

        public ListContratSocial FListContratSociaux = new ListContratSocial();

        public string FSiren { get; set; }
        public string FNIC { get; set; }
        public string FCodeNaf2008 { get; set; }
        public string FAdresse { get; set; }
        public string FCodePostal { get; set; }
        public string FCommune { get; set; }
        public string FComplementAdresse { get; set; }
        public string FBureanDistributeur { get; set; }
        public int Feffectif3112 { get; set; }
        public string FCodePays { get; set; }

        /// <summary>
        /// The statement has no WHERE clause, so every row of T_PSC receives these values.
        /// </summary>
        public void UpdateInDb(System.Data.Common.DbConnection aConnexionDB)
        {

            string pays = "";
            try
            {
                // The placeholders are positional, so the NewParameter calls must stay in the same
                // order as the columns; the parameter names do not bind anything.
                using (System.Data.Common.DbCommand cmd = ConnexionSql.CreateDbCommand("UPDATE T_PSC SET NoSiret = ?, CodeNAF2008 = ?, Rue1 = ?, CodePostal = ?, Commune = ?, Rue2 = ?, BureauDistributeur = ?, Effectif3112 = ?, CodePays = ?, Pays = ?", aConnexionDB))
                {
                    // The stored number joins the two strings with no separator, e.g. "123456789"
                    // + "00012" gives "12345678900012"; a null part adds nothing.
                    ConnexionSql.NewParameter(cmd, "@FNoSiret", FSiren + FNIC);
                    ConnexionSql.NewParameter(cmd, "@FCodeNaf2008", FCodeNaf2008);
                    ConnexionSql.NewParameter(cmd, "@FAdresse", FAdresse);
                    ConnexionSql.NewParameter(cmd, "@FCodePostal", FCodePostal);
                    ConnexionSql.NewParameter(cmd, "@FCommune", FCommune);
                    ConnexionSql.NewParameter(cmd, "@FComplementAdresse", FComplementAdresse);
                    ConnexionSql.NewParameter(cmd, "@FBureanDistributeur", FBureanDistributeur);
                    ConnexionSql.NewParameter(cmd, "@Feffectif3112", Feffectif3112);
                    // The conversion runs as this argument is evaluated, so it fills pays through
                    // ref before the next line adds it as the Pays value.
                    ConnexionSql.NewParameter(cmd, "@FCodePays", FonctionGenerale.FonctionCodePaysIso2ToCodePaysIso(aConnexionDB, FCodePays, ref pays));
                    ConnexionSql.NewParameter(cmd, "@Pays", pays);
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                // Any failure, from building the command or from executing it, comes out as this
                // SystemException with a fixed message.
                throw new System.SystemException("Probleme de mise à jour société");
            }

        }


        /// <summary>
        /// Loads into the existing list without clearing it first.
        /// </summary>
        private void ChargeConvensionCollectiveDB(ConnexionSql aConnexionSql)
        {
            aConnexionSql.LoadConventionCollective(FListConventionCollective);
        }


        /// <summary>
        /// Adds each employee's agreement code once. If A is already loaded and three employees
        /// carry A, B and B, only B is added, and only once.
        /// </summary>
        private void AjouteConvensionConnective()
        {
            for (int i = 0; i < FEtablissement.FListFichePersonnel.Count(); i++)
            {
                if (!FListConventionCollective.ExistConvention(FEtablissement.FListFichePersonnel.GetFichePersonnel(i).FInfoSociete.CodeDADSUConventionCollective))
                {
                    FListConventionCollective.Add(FEtablissement.FListFichePersonnel.GetFichePersonnel(i).FInfoSociete.CodeDADSUConventionCollective);
                }
            }


        }

        /// <summary>
        /// For each employee, takes the population code of the first of that employee's contracts
        /// whose IdTechnique matches. It adds the code only when it is non-null and not yet in the
        /// contract's list, so the list stays free of duplicates.
        /// </summary>
        private void RecupereCodePopulationContratSociaux(ContratSocial aContratSocial)
        {
            System.Console.WriteLine("RecupereCodePopulationContratSociaux" + aContratSocial.Reference);
            for (int i = 0; i < FEtablissement.FListFichePersonnel.Count(); i++)
            {
                List<String> TmpList = FEtablissement.FListFichePersonnel.GetFichePersonnel(i).FListContratSociaux.FListContratSociaux.Where(MyElementContratSocial => MyElementContratSocial.IdTechnique == aContratSocial.IdTechnique).Select(MyElementContratSocial => MyElementContratSocial.CodePopulation).ToList();
                if ((TmpList.Count() > 0) && (TmpList[0] != null) && (aContratSocial.FListCodePopulation.Where(MyElementContratSocial => MyElementContratSocial.CodePop == TmpList[0]).Select(MyElementContratSocial => MyElementContratSocial.CodePop).ToList().Count == 0))
                {
                    aContratSocial.FListCodePopulation.Add(new CodePopulation(TmpList[0]));
                }

                TmpList.Clear();
            }
        }

        public void MajConvensionCollective(ConnexionSql aConnexionSql)
        {
            // Clearing first keeps a second call from stacking the loaded agreements on top of the
            // previous ones.
            FListConventionCollective.Clear();
            aConnexionSql.LoadConventionCollective(FListConventionCollective);
            Console.WriteLine("toto");
            AjouteConvensionConnective();
            Console.WriteLine("toto");
            // Indexing runs after the employee codes are merged, so new codes are covered before
            // saving.
            FListConventionCollective.IndexationListConventionCollective();
            Console.WriteLine("toto");
            aConnexionSql.SaveConventionCollective(FListConventionCollective);
            Console.WriteLine("toto");
        }

        public void MajEtablissement(ConnexionSql aConnexionSql)
        {
            // The save comes first because the code read back on the next line is looked up in the
            // database.
            aConnexionSql.SaveEtablissementInDB(FEtablissement);

            string CodeEtab = aConnexionSql.RecupereCodeEtab(FEtablissement);
            FEtablissement.PropageCodeEtablissementAuSalarie(CodeEtab);
            aConnexionSql.ConnectEtablissementPrincipalALaSociete(this, FEtablissement);
        }

        public void MajFichePersonnel(ConnexionSql aConnexionSql)
        {
            FEtablissement.MajFicheDuPersonnel(aConnexionSql);
        }

        public void MajTarificationAT(ConnexionSql aConnexionSql)
        {
            FEtablissement.MajTarificationAT(aConnexionSql);
        }

        public void MajContratsSociaux(ConnexionSql aConnexionSQL)
        {
            // One connection stays open for the whole loop; the finally closes it even if an
            // insert throws part way through.
            aConnexionSQL.Open();
            try
            {
                for (int i = 0; i < this.FListContratSociaux.Count(); i++)
                {
                    // A contract already stored for the company is loaded from the database
                    // instead of inserted again.
                    if (!this.FListContratSociaux.GetContratSocial(i).ExistInDbSocieteReferenceDSN(aConnexionSQL.ConnexionBasePaie))
                    {
                        this.FListContratSociaux.GetContratSocial(i).InsertInDBSociete(aConnexionSQL.ConnexionBasePaie);
                    }
                    else
                    {
                        this.FListContratSociaux.GetContratSocial(i).LoadContratSocialSociete(aConnexionSQL.ConnexionBasePaie);
                    }
                    // Population codes are gathered from the employees before any of them is
                    // written, so the two loops below see the complete list.
                    this.RecupereCodePopulationContratSociaux(this.FListContratSociaux.GetContratSocial(i));
                    for (int j = 0; j < this.FListContratSociaux.GetContratSocial(i).FListCodePopulation.Count; j++)
                    {
                        // First pass: each population code is checked and inserted with an empty
                        // establishment code. The second loop repeats this with CodeEtab, so one
                        // code can produce two rows per contract.
                        if (!this.FListContratSociaux.GetContratSocial(i).FListCodePopulation[j].ExistInDB(aConnexionSQL.ConnexionBasePaie, this.FListContratSociaux.GetContratSocial(i).IdContratSocial, ""))
                        {
                            this.FListContratSociaux.GetContratSocial(i).FListCodePopulation[j].InsertInDB(aConnexionSQL.ConnexionBasePaie, this.FListContratSociaux.GetContratSocial(i).IdContratSocial, "");

                        }
                        System.Console.WriteLine("TOTO");
                    }
                    for (int k = 0; k < FEtablissement.FListFichePersonnel.Count(); k++)
                    {
                        // The same contract is handed to the whole employee list once per
                        // employee.
                        FEtablissement.FListFichePersonnel.PropageContratSociaux(this.FListContratSociaux.GetContratSocial(i));
                    }


                    // Read again for every contract, from the connection opened above.
                    string CodeEtab = FEtablissement.RecupereCodeEtab(aConnexionSQL.ConnexionBasePaie);
                    if (!this.FListContratSociaux.GetContratSocial(i).ExistInDbEtablissement(aConnexionSQL.ConnexionBasePaie, CodeEtab))
                    {

                        this.FListContratSociaux.GetContratSocial(i).InsertInDBEtablissement(aConnexionSQL.ConnexionBasePaie, CodeEtab);
                    }
                    for (int k = 0; k < this.FListContratSociaux.GetContratSocial(i).FListCodePopulation.Count; k++)
                    {
                        if (!this.FListContratSociaux.GetContratSocial(i).FListCodePopulation[k].ExistInDB(aConnexionSQL.ConnexionBasePaie, this.FListContratSociaux.GetContratSocial(i).IdContratSocial, CodeEtab))
                        {
                            this.FListContratSociaux.GetContratSocial(i).FListCodePopulation[k].InsertInDB(aConnexionSQL.ConnexionBasePaie, this.FListContratSociaux.GetContratSocial(i).IdContratSocial, CodeEtab);

                        }
                    }

                }
            }
            finally
            {
                aConnexionSQL.Close();
            }
        }

        /// <summary>
        /// Passes straight through to the establishment, which handles the copying to each
        /// employee.
        /// </summary>
        public void PropageTarificationATAuSalarie()
        {
            FEtablissement.PropageTarificationATAuSalarie();
        }

    }

}
