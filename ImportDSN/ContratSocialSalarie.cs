/*
 * Holds one employee's provident-contract data and writes it to T_PREVOYANCESALARIE for a given
 * employee number. ListContratSocial.SaveInDB calls ExistInDb first and then either UpdateInDB or
 * InsertInDB. Both write methods then copy EnfantCharge to the employee's current T_HST_DADSU row.
 * The company contract is found through a subquery on T_Prevoyance.ReferenceDSN using the
 * inherited Reference, so Reference must be set before saving; Propage can copy it from a matching
 * contract. Any database error is replaced by a SystemException with a fixed message, which drops
 * the original exception.
 */
using System;
using System.Data.Common;

namespace ImportDSN
{
  /// <summary>
  /// A provident contract of one employee, linked to the company contract in T_Prevoyance through
  /// ReferenceDSN.
  /// </summary>
  public class ContratSocialSalarie : ContratSocial
  {
    /// <summary>
    /// EnfantCharge is written only to T_HST_DADSU.NbEnfant, never to T_PREVOYANCESALARIE.
    /// </summary>
    public string EnfantCharge;
    /// <summary>
    /// The counts are kept as strings and passed to the parameters unchanged, so any conversion to
    /// a number happens in the provider.
    /// </summary>
    public string AdulteAyantDroit;
    public string AyantDroit;
    public string AyantDroitAutres;
    public string EnfantAyantDroit;
    /// <summary>
    /// Both dates stay strings here and are bound through FonctionGenerale.AddParamDate.
    /// </summary>
    public string DateDebut;
    public string DateFin;
    public string CodeOption;
    public string CodePopulation;
    public string idTechniqueAffiliation;

    /// <summary>
    /// The base always receives false as its second argument. Nouveau is then set here from
    /// aNouveau, and Type is assigned again after the base call.
    /// </summary>
    public ContratSocialSalarie(TypeContratSocial aTypeContratSocial, bool aNouveau = false) : base(aTypeContratSocial,
      false)
    {
      Type = aTypeContratSocial;
      Nouveau = aNouveau;
    }

    public ContratSocialSalarie(bool aNouveau = false) : base(false)
    {
      Nouveau = aNouveau;
    }

    /// <summary>
    /// The match is on ReferenceDSN and NumSalarie. The cast expects the provider to return an int.
    /// </summary>
    public bool ExistInDb(DbConnection aConnexionDB, int aNumSalarie)
    {
      try
      {
        using (DbCommand aSelectDbCommand = ConnexionSql.CreateDbCommand(
          "SELECT CASE WHEN EXISTS(SELECT * FROM T_PREVOYANCESALARIE where ReferenceDSN = ? and NumSalarie = ?) THEN 1 ELSE 0 END",
          aConnexionDB))
        {
          // Reference fills the first placeholder and aNumSalarie the second; the parameter names
          // play no part in the match.
          ConnexionSql.NewParameter(aSelectDbCommand, "@ReferencePrevoyance", Reference);
          ConnexionSql.NewParameter(aSelectDbCommand, "@NumSalarie", aNumSalarie);
          return (int) aSelectDbCommand.ExecuteScalar() == 1;
        }
      }
      catch
      {
        // This also covers the case where the scalar is not an int and the cast throws.
        throw new SystemException("Probleme de controle de l'existance pour le contrat social Societe");
      }
    }

    /// <summary>
    /// Parameters are bound by position, so their order must match the "?" placeholders; the second
    /// ReferenceDSN selects the CodePrevoyance.
    /// </summary>
    public void UpdateInDB(DbConnection aConnexionDB, int aNumSalarie)
    {
      try
      {
        using (DbCommand aUpdateDbCommand = ConnexionSql.CreateDbCommand(
          "UPDATE T_PREVOYANCESALARIE SET DebutContrat= ?, FinContrat = ?, CodeOptionDSN = ?, CodePopulationDSN = ?, ReferenceDSN = ?, NbAdultesAyantsDroit = ?, NbAyantsDroitDSN = ?, NbAutresAyantsDroit = ?, NbEnfantCouvert = ? where CodePrevoyance = (select TOP 1 CodePrevoyance FROM T_Prevoyance where ReferenceDSN = ?) and NumSalarie = ?",
          aConnexionDB))
        {
          Console.WriteLine(DateDebut);
          Console.WriteLine(DateFin);
          // The two dates fill the DebutContrat and FinContrat placeholders, the first and second
          // in the statement.
          FonctionGenerale.AddParamDate(aUpdateDbCommand, "DateDebut", DateDebut);
          FonctionGenerale.AddParamDate(aUpdateDbCommand, "DateFin", DateFin);
          ConnexionSql.NewParameter(aUpdateDbCommand, "@OptiondSN", CodeOption);
          ConnexionSql.NewParameter(aUpdateDbCommand, "@PopulationDSN", CodePopulation);
          // Reference is written back to ReferenceDSN. The row itself is located through the
          // CodePrevoyance subquery and NumSalarie, not through its own ReferenceDSN, which is
          // what ExistInDb checks.
          ConnexionSql.NewParameter(aUpdateDbCommand, "@ReferenceDSN", Reference);
          ConnexionSql.NewParameter(aUpdateDbCommand, "@AdulteAyantDroit", AdulteAyantDroit);
          // AyantDroit goes to NbAyantsDroitDSN and EnfantAyantDroit goes to NbEnfantCouvert.
          ConnexionSql.NewParameter(aUpdateDbCommand, "@EnfantAyantDroit", AyantDroit);
          ConnexionSql.NewParameter(aUpdateDbCommand, "@AutreAyantDroit", AyantDroitAutres);
          ConnexionSql.NewParameter(aUpdateDbCommand, "@NbEnfant", EnfantAyantDroit);
          ConnexionSql.NewParameter(aUpdateDbCommand, "@ReferenceDSN2", Reference);
          ConnexionSql.NewParameter(aUpdateDbCommand, "@NumSalarie", aNumSalarie);
          // If no T_Prevoyance row has this ReferenceDSN, the subquery gives NULL, the WHERE
          // clause matches nothing, and no row changes without any error.
          aUpdateDbCommand.ExecuteNonQuery();
        }

        // Also copies the dependent-child count to the current T_HST_DADSU row of the employee.
        using (DbCommand aUpdateHST_DADSU =
          ConnexionSql.CreateDbCommand("UPDATE T_HST_DADSU SET NbEnfant = ?  WHERE NumSalarie= ? AND InfoEnCours = 1",
            aConnexionDB))
        {
          // This runs only when the first command succeeded, because an exception there jumps
          // straight to the catch.
          ConnexionSql.NewParameter(aUpdateHST_DADSU, "@NbEnfant", EnfantCharge);
          ConnexionSql.NewParameter(aUpdateHST_DADSU, "@NumSalarie", aNumSalarie);
          aUpdateHST_DADSU.ExecuteNonQuery();
        }
      }
      catch
      {
        throw new SystemException("Probleme de mise à jour de Tarification AT");
      }
    }

    /// <summary>
    /// Called when ExistInDb returned false. It inserts one row and then, like UpdateInDB, copies
    /// EnfantCharge to the current T_HST_DADSU row.
    /// </summary>
    public void InsertInDB(DbConnection aConnexionDB, int aNumSalarie)
    {
      try
      {
        // NumSalarie comes first and Reference second, to follow the placeholder order, in which
        // the subquery is second.
        using (DbCommand aInsertDbCommand =
          ConnexionSql.CreateDbCommand(
            "INSERT T_PREVOYANCESALARIE ( NumSalarie, CodePrevoyance, DebutContrat , FinContrat , CodeOptionDSN , CodePopulationDSN , ReferenceDSN , NbAdultesAyantsDroit , NbAyantsDroitDSN , NbAutresAyantsDroit, NbEnfantCouvert ) VALUES (?,(select TOP 1 CodePrevoyance FROM T_Prevoyance where ReferenceDSN = ?),?,?,?,?,?,?,?,?,?)",
            aConnexionDB))
        {
          ConnexionSql.NewParameter(aInsertDbCommand, "@NumSalarie", aNumSalarie);
          ConnexionSql.NewParameter(aInsertDbCommand, "@ReferenceDSN2", Reference);
          // The dates fill the third and fourth placeholders, DebutContrat and FinContrat.
          FonctionGenerale.AddParamDate(aInsertDbCommand, "DateDebut", DateDebut);
          FonctionGenerale.AddParamDate(aInsertDbCommand, "DateFin", DateFin);
          ConnexionSql.NewParameter(aInsertDbCommand, "@OptiondSN", CodeOption);
          ConnexionSql.NewParameter(aInsertDbCommand, "@PopulationDSN", CodePopulation);
          ConnexionSql.NewParameter(aInsertDbCommand, "@ReferenceDSN", Reference);
          ConnexionSql.NewParameter(aInsertDbCommand, "@AdulteAyantDroit", AdulteAyantDroit);
          ConnexionSql.NewParameter(aInsertDbCommand, "@EnfantAyantDroit", AyantDroit);
          ConnexionSql.NewParameter(aInsertDbCommand, "@AutreAyantDroit", AyantDroitAutres);
          ConnexionSql.NewParameter(aInsertDbCommand, "@NbEnfant", EnfantAyantDroit);
          // If no T_Prevoyance row matches Reference, the subquery supplies NULL for
          // CodePrevoyance.
          aInsertDbCommand.ExecuteNonQuery();
        }

        using (DbCommand aUpdateHST_DADSU =
          ConnexionSql.CreateDbCommand("UPDATE T_HST_DADSU SET NbEnfant = ?  WHERE NumSalarie= ? AND InfoEnCours = 1",
            aConnexionDB))
        {
          ConnexionSql.NewParameter(aUpdateHST_DADSU, "@NbEnfant", EnfantCharge);
          ConnexionSql.NewParameter(aUpdateHST_DADSU, "@NumSalarie", aNumSalarie);
          aUpdateHST_DADSU.ExecuteNonQuery();
        }
      }
      catch
      {
        throw new SystemException("Probleme de mise à jour de Tarification AT");
      }
    }
  }
}
