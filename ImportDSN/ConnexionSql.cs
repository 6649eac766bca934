/*
 * Wraps one payroll database connection, built from a connection string whose provider key picks
 * OLE DB or ODBC, and offers provider-neutral helpers to build commands and bind parameters.
 * CreateDbCommand and NewParameter are static and read the provider again from the connection
 * string on each call, so other classes can pass a plain DbConnection and still get the matching
 * command and parameter types. Most instance methods open ConnexionBasePaie, hand it to a list or
 * entity object that runs the SQL, and close it in a finally block. Failures in those methods come
 * back as a SystemException with a French message, and the original exception is dropped.
 */
using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.Odbc;
using static ImportDSN.Constante;


namespace ImportDSN
{
    public class ConnexionSql
    {

        /// <summary>
        /// Set once by the constructor to an OleDbConnection or OdbcConnection and shared by every
        /// instance method. It starts closed, and the methods that call Open expect it to be closed
        /// on entry, because opening a connection that is already open throws.
        /// </summary>
        public DbConnection ConnexionBasePaie;

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="aChaineConnexion"></param>
        public ConnexionSql(String aChaineConnexion)
        {
            // The catch replaces every error here with the same SystemException, whether it is the
            // unknown-provider exception or a connection string the connection class rejects, so
            // the caller cannot tell these cases apart.
            try
            {
                // Only the SQLOLEDB.1 and MSDASQL providers are accepted. Any other value, or a
                // missing provider key, ends in the SystemException below.
                switch (GetProvider(aChaineConnexion))
                {
                    // The provider value must match exactly, case included, because a C# switch on
                    // a string uses ordinal equality.
                    case "SQLOLEDB.1": { ConnexionBasePaie = new OleDbConnection(aChaineConnexion); break; }
                    case "MSDASQL": { ConnexionBasePaie = new OdbcConnection(aChaineConnexion); break; }

                    default: throw new Exception("provider inconnu");
                }
            }
            catch
            {
                throw new SystemException("Probleme de liaison avec la base de données");
            }
        }

        /// <summary>
        /// Open and Close let callers use the shared connection for commands they run themselves
        /// through CreateDbCommand. Most other methods of this class open and close it on their
        /// own.
        /// </summary>
        public void Open()
        {
            ConnexionBasePaie.Open();
        }

        public void Close()
        {
            ConnexionBasePaie.Close();
        }

        static string GetProvider(string connectionString)
        {
            // The builder only parses key and value pairs, so it reads OLE DB and ODBC strings in
            // the same way. Its key lookup ignores case, so a "Provider=" key is found as well.
            var builder = new DbConnectionStringBuilder() { ConnectionString = connectionString };
            // A connection string without a "provider" key throws here, because the builder
            // indexer raises an exception for an unknown key.
            return builder["provider"].ToString();
        }

        /// <summary>
        /// The provider is read again from the connection string on every call, so the command type
        /// always matches the concrete connection class.
        /// </summary>
        public static DbCommand CreateDbCommand(string aRequete, DbConnection aConnexion)
        {
            // Each cast assumes that the connection class matches its own provider key, which is
            // true for connections built by this class's constructor. For example, a string with
            // Provider=MSDASQL gives an OdbcCommand bound to the OdbcConnection.
            switch (GetProvider(aConnexion.ConnectionString))
            {
                case "SQLOLEDB.1": {return new OleDbCommand(aRequete, (OleDbConnection)aConnexion); }
                case "MSDASQL": {return new OdbcCommand(aRequete, (OdbcConnection)aConnexion); }

                default: throw new Exception("provider inconnu");
            }
        }

        public static void NewParameter(DbCommand command, string parameterName, object parameterValue)
        {
            // The provider comes from the command's own connection, so the command must already be
            // bound to one, as CreateDbCommand does. Both providers bind values by position to the
            // question marks, so the name is only a label and the calls must follow the order of
            // the placeholders.
            switch (GetProvider(command.Connection.ConnectionString))
            {
                case "SQLOLEDB.1":
                    {
                        // A null is sent as DBNull.Value, because AddWithValue cannot bind a plain
                        // null.
                        if (parameterValue == null)
                        {
                            ((OleDbCommand)command).Parameters.AddWithValue(parameterName, DBNull.Value);
                        }
                        else
                        {
                            ((OleDbCommand)command).Parameters.AddWithValue(parameterName, parameterValue);
                        }

                        break;
                    }
                case "MSDASQL":
                    {
                        if (parameterValue == null)
                        {
                            ((OdbcCommand)command).Parameters.AddWithValue(parameterName, DBNull.Value);

                        }
                        else
                        {
                            ((OdbcCommand)command).Parameters.AddWithValue(parameterName, parameterValue);
                        }
                        break;
                    }
                default: throw new Exception("provider inconnu");
            }

        }


        /// <summary>
        /// Passes the prepared command, not yet run, to LoadDbData, so the T_COL rows are read
        /// inside the list class.
        /// </summary>
        public void LoadConventionCollective(ListConventionCollective aListConventionCollective)
        {
            try
            {
                using (var cmd = CreateDbCommand("SELECT CodeConvention, Intitule, CodeDADSU FROM T_COL", ConnexionBasePaie))
                {
                    // The connection is opened only after the command is built. The finally block
                    // always closes it, even when the load fails.
                    ConnexionBasePaie.Open();
                    aListConventionCollective.LoadDbData(cmd);
                }

            }
            catch
            {
                throw new SystemException("Probleme de récupération des conventions collectives");
            }
            finally
            {
                ConnexionBasePaie.Close();
            }
        }

        /// <summary>
        /// No transaction is started here. The list method receives the open connection and does
        /// all the writing itself.
        /// </summary>
        public void SaveConventionCollective(ListConventionCollective aListConventionCollective)
        {
            try
            {
                ConnexionBasePaie.Open();
                aListConventionCollective.SaveListInDBPaie(ConnexionBasePaie);
            }
            catch
            {
                throw new SystemException("Probleme de sauvegarde des conventions collectives");
            }
            finally
            {
                ConnexionBasePaie.Close();
            }
        }
        /// <summary>
        /// The value is computed inside the try block, and the finally block closes the connection
        /// once that value is taken. A caller that opened the connection beforehand finds it closed
        /// when this method returns.
        /// </summary>
        public string DonneCodePaysIso2(string aValue)
        {
            try
            {
                // The connection is not opened here, but the finally block still closes it.
                return FonctionGenerale.FonctionCodePaysToCodePaysIso2(ConnexionBasePaie, aValue);
            }
            catch
            {
                throw new SystemException("Probleme de lecture Code Pays Iso 2");
            }
            finally
            {
                ConnexionBasePaie.Close();
            }
        }
        /// <summary>
        /// This is the reverse lookup, from ISO 2 back to a country code. The label returned by
        /// reference in LibellePays is discarded, and as in DonneCodePaysIso2 the connection is
        /// closed on return even though it is not opened here.
        /// </summary>
        public string DonneCodePays(string aValue)
        {
            try
            {
                string LibellePays = "";
                return FonctionGenerale.FonctionCodePaysIso2ToCodePaysIso(ConnexionBasePaie, aValue, ref LibellePays);
            }
            catch
            {
                throw new SystemException("Probleme de lecture Code Pays");
            }
            finally
            {
                ConnexionBasePaie.Close();
            }
        }


        public void UpdateSocieteInDB(Societe aSociete)
        {
            try
            {
                ConnexionBasePaie.Open();
                aSociete.UpdateInDb(ConnexionBasePaie);
            }
            catch
            {
                throw new SystemException("Probleme de lecture Code Pays Iso 2");
            }
            finally
            {
                ConnexionBasePaie.Close();
            }
        }

        /// <summary>
        /// The row is saved in two round trips on the same open connection: the establishment is
        /// updated when its row exists and inserted otherwise.
        /// </summary>
        public void SaveEtablissementInDB(Etablissement aEtablissement)
        {
            try
            {
                ConnexionBasePaie.Open();
                if (aEtablissement.ExistInDB(ConnexionBasePaie) == true)
                {
                    aEtablissement.UpdateInDb(ConnexionBasePaie);
                }
                else
                {
                    aEtablissement.InsertInDb(ConnexionBasePaie);
                }
            }
            catch
            {
                throw new SystemException("Probleme de sauvegarde Etablissement");
            }
            finally
            {
                ConnexionBasePaie.Close();
            }
        }

        /// <summary>
        /// The finally block closes the connection only after the code read by
        /// Etablissement.RecupereCodeEtab has become the return value.
        /// </summary>
        public string RecupereCodeEtab(Etablissement aEtablissement)
        {
            try
            {
                ConnexionBasePaie.Open();
                return aEtablissement.RecupereCodeEtab(ConnexionBasePaie);
            }
            catch
            {
                throw new SystemException("Probleme de lecture Code Pays Iso 2");
            }
            finally
            {
                ConnexionBasePaie.Close();
            }
        }

        public void ConnectEtablissementPrincipalALaSociete(Societe aSociete, Etablissement aEtablissement)
        {
            try
            {
                // The company is linked only when this establishment is its head office, meaning
                // SIREN and NIC both match.
                if (aSociete.FSiren == aEtablissement.FSiren && aSociete.FNIC == aEtablissement.FNIC)
                {
                    ConnexionBasePaie.Open();
                    // The UPDATE has no WHERE clause, so it sets CodeEtab on every T_PSC row.
                    using (var cmd =
                  CreateDbCommand("UPDATE T_PSC SET CodeEtab = (SELECT CodeEtab FROM T_ETA WHERE SIREN = ? AND NIC = ?)", ConnexionBasePaie)
                  )
                    {
                        // The two values fill the SIREN and NIC placeholders of the subquery, in
                        // that order. If no T_ETA row matches, the subquery yields NULL.
                        NewParameter(cmd, "@FSiren", aEtablissement.FSiren);
                        NewParameter(cmd, "@FNIC", aEtablissement.FNIC);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                throw new SystemException("Probleme de COnnexion entre la societe et l'etablissement principal");
            }
            finally
            {
                // Calling Close on a connection that is not open does not throw, so this block
                // also runs cleanly when the SIREN and NIC test failed and Open was never called.
                ConnexionBasePaie.Close();
            }
        }

        /// <summary>
        /// Saves every employee record, then fills the companion tables each employee needs. Each
        /// INSERT has a NOT IN guard, so it adds only the rows that are missing. The statements run
        /// in this order on one open connection with no transaction, so rows from completed steps
        /// stay in place if a later step fails.
        /// </summary>
        public void SaveListFicheDuPersonnel(ListFichePersonnel aListFichePersonnel)
        {
            // The connection is opened before the try block, so a failed Open propagates as-is
            // instead of the SystemException below.
            ConnexionBasePaie.Open();

            try
            {
                for(int i=0; i< aListFichePersonnel.Count(); i++)
                {

                    // Each record is updated if it already exists and inserted otherwise, so
                    // running the import again does not duplicate employees.
                    if (aListFichePersonnel.GetFichePersonnel(i).ExistInDB(ConnexionBasePaie) == true)
                    {
                        aListFichePersonnel.GetFichePersonnel(i).UpdateInDB(ConnexionBasePaie);
                    }
                    else
                    {
                        aListFichePersonnel.GetFichePersonnel(i).InsertInDB(ConnexionBasePaie);
                    }
                }
                // Orphan bank rows with no employee are removed before the default rows are
                // created.
                using (var cmd =
                    CreateDbCommand("DELETE FROM T_INFOBANQUE WHERE NumSalarie is NULL", ConnexionBasePaie)
                    )
                {
                    // Without this delete, a row with a NULL NumSalarie and Numero 1 or 2 would
                    // make the matching NOT IN test below false for every employee, because a
                    // comparison with NULL is unknown in SQL. No bank row would then be added.
                    cmd.ExecuteNonQuery();
                }


                // Each employee gets bank rows numbered 1 and 2 with country 'FRA', from the current
                // establishment row only. The NOT IN test keeps each statement safe to run again.
                using (var cmd =
                    CreateDbCommand("INSERT INTO T_INFOBANQUE(NumSalarie, CodePays, CodeEtab, Numero) SELECT SA_CompteurNumero, 'FRA', CodeEtab, '1' FROM T_SAL join T_HST_ETABLISSEMENT ON(NumSalarie = SA_CompteurNumero) where InfoEnCours = 1 and SA_CompteurNumero not in (select NumSalarie FROM T_INFOBANQUE where numero = 1)", ConnexionBasePaie)
                    )
                {
                    cmd.ExecuteNonQuery();
                }
                // Same statement as for Numero 1, with the number 2 used both as the inserted
                // value and in the NOT IN filter.
                using (var cmd =
                    CreateDbCommand("INSERT INTO T_INFOBANQUE(NumSalarie, CodePays, CodeEtab, Numero) SELECT SA_CompteurNumero, 'FRA', CodeEtab, '2' FROM T_SAL join T_HST_ETABLISSEMENT ON(NumSalarie = SA_CompteurNumero) where InfoEnCours = 1 and SA_CompteurNumero not in (select NumSalarie FROM T_INFOBANQUE where numero = 2)", ConnexionBasePaie)
                    )
                {
                    cmd.ExecuteNonQuery();
                }
                // From here on the inserts read T_SAL alone, so every employee gets these rows
                // even without a current establishment row, unlike the two bank inserts above.
                // Each T_ZONESLIBRES row carries only NumSalarie.
                using (var cmd =
                    CreateDbCommand("INSERT INTO T_ZONESLIBRES(NumSalarie) SELECT SA_CompteurNumero FROM T_SAL WHERE SA_CompteurNumero NOT IN(SELECT NumSalarie FROM T_ZONESLIBRES)", ConnexionBasePaie)
                    )
                {
                    cmd.ExecuteNonQuery();
                }
                // Same pattern for T_FLAGINTERNE: one row per employee carrying only NumSalarie.
                using (var cmd =
                    CreateDbCommand("INSERT INTO T_FLAGINTERNE(NumSalarie) SELECT SA_CompteurNumero FROM T_SAL WHERE SA_CompteurNumero NOT IN(SELECT NumSalarie FROM T_FLAGINTERNE)", ConnexionBasePaie)
                    )
                {
                    cmd.ExecuteNonQuery();
                }
                // Creates IRCANTEC rows for indices 0 to 10 inclusive, which is 11 rows per
                // employee.
                for (int i = 0; i <= 10; i++)
                {
                    using (var cmd =
                        CreateDbCommand("INSERT INTO T_ZONESIRCANTEC(NumSalarie, Indice) SELECT SA_CompteurNumero, ? FROM T_SAL WHERE SA_CompteurNumero NOT IN(SELECT NumSalarie FROM T_ZONESIRCANTEC WHERE Indice = ?)", ConnexionBasePaie)
                        )
                    {
                        // The index is bound twice because the statement has two question marks:
                        // one for the inserted Indice and one for the NOT IN filter. For i = 3,
                        // only employees without an Indice 3 row get one.
                        NewParameter(cmd, "@Indice", i);
                        NewParameter(cmd, "@Indice2", i);
                        cmd.ExecuteNonQuery();
                    }
                }
                // Each stop history gets T_Arret rows for indices 1 to 3.
                for (int i = 1; i <= 3; i++)
                {
                    using (var cmd =
                        CreateDbCommand("INSERT INTO T_Arret(IdHstArret, Indice) SELECT IdHstArret, ? FROM T_HST_ARRET WHERE IdHstArret NOT IN(SELECT IdHstArret FROM T_Arret WHERE Indice = ?)", ConnexionBasePaie)
                         )
                    {
                        // These rows are keyed on T_HST_ARRET rows rather than on employees. As
                        // above, i is bound once for the inserted value and once for the filter,
                        // so running the import again adds only the missing indices.
                        NewParameter(cmd, "@Indice", i);
                        NewParameter(cmd, "@Indice2", i);
                        cmd.ExecuteNonQuery();
                    }
                }

                // Each employee without any T_SALARIE_TAUX_PAS row gets one with the fixed values
                // 13 and 1 and the computed validity date. An employee who already has a row is
                // left unchanged.
                using (var cmd =
                         CreateDbCommand("INSERT INTO T_SALARIE_TAUX_PAS(NumSalarie, BaremePAS,PasDeTaux, DateValidite) SELECT SA_CompteurNumero, 13, 1, ? FROM T_SAL WHERE SA_CompteurNumero NOT IN(SELECT NumSalarie FROM T_SALARIE_TAUX_PAS)", ConnexionBasePaie)
                         )
                {
                    // Positional binding means the name "DateValidite" is only a label. The single
                    // question mark receives this value.
                    FonctionGenerale.AddParamDate(cmd, "DateValidite", FonctionGenerale.CalculDateValidite(ConnexionBasePaie));
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                throw new SystemException("Probleme de sauvegarde d'un salarié en base");
            }
            finally
            {
                ConnexionBasePaie.Close();
            }
        }

        public void SaveTarificationAT(ListTarificationAT aListTarificationAT)
        {
            // The connection is opened before the try block, so a failed Open propagates
            // unwrapped, as in SaveListFicheDuPersonnel.
            ConnexionBasePaie.Open();
            try
            {
                // The table is initialised with the first entry's CodeEtab, so the code assumes
                // every entry shares one establishment. An empty list skips this step.
                if (aListTarificationAT.Count() > 0)
                {
                    aListTarificationAT.TableIsInitialise(ConnexionBasePaie, aListTarificationAT.Get(0).FCodeEtab);
                }

                aListTarificationAT.SaveListInDBPaie(ConnexionBasePaie);
            }
            catch
            {
                throw new SystemException("Probleme de sauvegarde des Tarification AT");
            }
            finally
            {
                ConnexionBasePaie.Close();
            }
        }

        /// <summary>
        /// Only rows of the given establishment that have a non-empty CodeRisque are selected. The
        /// command is built and its parameter bound before the connection opens, which is allowed
        /// because nothing runs until LoadDbData.
        /// </summary>
        public void LoadTarificationAT(ListTarificationAT aListTarificationAT, string aCodeEtab)
        {
            try
            {
                using (var cmd = CreateDbCommand(
                    "SELECT Indice, CodeEtab, CodeRisque, TauxRisque " +
                    " FROM T_TARIFICATIONAT WHERE CodeEtab=? " +
                    "AND ( CodeRisque is not null AND CodeRisque <>'')",
                    ConnexionBasePaie))
                {
                    NewParameter(cmd, "@FCodeEtab", aCodeEtab);
                    ConnexionBasePaie.Open();
                    aListTarificationAT.LoadDbData(cmd);
                }

            }
            catch
            {
                throw new SystemException("Probleme de récupération des TarificationAT");
            }
            finally
            {
                ConnexionBasePaie.Close();
            }
        }

        /// <summary>
        /// MajContratsSociaux receives this wrapper rather than the raw connection. The connection
        /// is open here and closed in finally.
        /// </summary>
        public void SaveListContratSociauxSociete(Societe aSociete)
        {
            try
            {
                ConnexionBasePaie.Open();
                aSociete.MajContratsSociaux(this);
            }
            catch
            {
                throw new SystemException("Probleme de sauvegarde d'un salarié en base");
            }
            finally
            {
                ConnexionBasePaie.Close();
            }
        }



        /// <summary>
        /// The employee number is passed through to the list, which writes the contracts on the
        /// open connection.
        /// </summary>
        public void SaveListContratSociauxSalarie(ListContratSocial aListContratsSociauxSalarie, int NumSalarie)
        {
            try
            {
                ConnexionBasePaie.Open();
                aListContratsSociauxSalarie.SaveInDB(ConnexionBasePaie, NumSalarie);
            }
            catch
            {
                throw new SystemException("Probleme de sauvegarde d'un salarié en base");
            }
            finally
            {
                ConnexionBasePaie.Close();
            }
        }

    }


}
