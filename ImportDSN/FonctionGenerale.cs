/*
 * Static helpers for a DSN import: reading a code/label XML file, database lookups on the payroll
 * tables, fixed-width formatting and padding, number and date parsing, typed command parameters,
 * and a counter for contract ids. The XML entries are loaded lazily into the shared static MessXml
 * list the first time GetValueComboMessXml finds it empty, so MessFileName must be set before that
 * call. The database helpers take an open DbConnection and build positional "?" commands through
 * ConnexionSql. Most of them read only the first row returned and wrap any failure in a
 * SystemException carrying a fixed message.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ImportDSN
{
  public class FonctionGenerale
  {
    /// <summary>
    /// Shared code/label pairs read from the XML file; every caller of this class sees the same
    /// list.
    /// </summary>
    public static List<ElementMess> MessXml = new List<ElementMess>();
    public static string MessFileName;

    /// <summary>
    /// Replaces MessXml with one entry per "object" child of the root, taking its Code and Libelle
    /// child elements; when the file does not exist the list is left as it was.
    /// </summary>
    public static void LoadFichierMess()
    {
      if (System.IO.File.Exists(MessFileName))
      {
        XDocument _xdoc = XDocument.Load(MessFileName);
        MessXml.Clear();
        if (System.IO.File.Exists(MessFileName))
        {
          // Load xml
          MessXml.Clear();
          MessXml = (from d in _xdoc.Root.Elements("object")
            select new ElementMess()
            {
              Code = d.Element("Code").Value,
              Libelle = d.Element("Libelle").Value
            }).ToList();
        }
      }
    }

    /// <summary>
    /// Returns the index, as text, of the letter that follows the combo prefix in the first
    /// matching code. For example, with combo "CB" and a matching code "CBC", 'C' - 'A' gives "2".
    /// A null search value or no match returns "0".
    /// </summary>
    public static string GetValueComboMessXml(string aCodeCombo, string aValueSearch)
    {
      if (MessXml.Count() == 0)
      {
        LoadFichierMess();
      }

      if (aValueSearch == null)
        return "0";
      foreach (ElementMess Tmp in MessXml.Where(Tmp =>
        (Tmp.Code.Contains(aCodeCombo)) && (Tmp.Libelle.Contains(aValueSearch))))
      {
        // Reads the character at position aCodeCombo.Length, so the combo code is taken to start
        // the entry's Code.
        int aEntier = Convert.ToChar(Tmp.Code.Substring(aCodeCombo.Length, 1)) - 'A';
        return aEntier.ToString();
      }

      return "0";
    }

    /// <summary>
    /// Looks up the ISO2 code of a country code in T_PAYS. Returns "" when no row matches, and
    /// replaces any database error with a SystemException.
    /// </summary>
    public static string FonctionCodePaysToCodePaysIso2(DbConnection aConnexion, string aValue)
    {
      try
      {
        using (DbCommand aDbCommand = ConnexionSql.CreateDbCommand("SELECT CodeISO2 FROM T_PAYS where code = ?",
          aConnexion))
        {
          ConnexionSql.NewParameter(aDbCommand, "@CodePays", aValue);
          using (DbDataReader aDbDataReader = aDbCommand.ExecuteReader())
          {
            if (aDbDataReader.HasRows)
            {
              aDbDataReader.Read();
              return aDbDataReader.GetString(aDbDataReader.GetOrdinal("CodeISO2"));
            }
          }
        }
      }
      catch
      {
        throw new SystemException("Probleme de lecture Code Pays Iso2");
      }

      return "";
    }

    /// <summary>
    /// Reverse lookup by ISO2 code: returns the country code and sets aPays to its label. aPays is
    /// left unchanged when no row matches, and "" is returned.
    /// </summary>
    public static string FonctionCodePaysIso2ToCodePaysIso(DbConnection aConnexion, string aValue, ref string aPays)
    {
      try
      {
        using (DbCommand aDbCommand =
          ConnexionSql.CreateDbCommand("SELECT code, Intitule as Pays FROM T_PAYS where CodeISO2 = ?", aConnexion))
        {
          ConnexionSql.NewParameter(aDbCommand, "@CodePaysIso2", aValue);
          using (DbDataReader aDbDataReader = aDbCommand.ExecuteReader())
          {
            if (aDbDataReader.HasRows)
            {
              aDbDataReader.Read();
              string aReturn = aDbDataReader.GetString(aDbDataReader.GetOrdinal("Code"));
              aPays = aDbDataReader.GetString(aDbDataReader.GetOrdinal("Pays"));
              return aReturn;
            }
          }
        }
      }
      catch
      {
        throw new SystemException("Probleme de lecture Code Pays Iso2");
      }

      return "";
    }

    /// <summary>
    /// Checks aValue against a per-character format and pads it to aLongueur. Returns "" when the
    /// value is longer than aLongueur or breaks the format. For example, "12" with length 5 and
    /// justification 1 gives "   12"; any other justification gives "12   ".
    /// </summary>
    public static string VerifieFormat(string aValue, string aFormat, int aLongueur, int aJustification)
    {
      string aRetour = "";

      if (aLongueur >= aValue.Length)
      {
        // Trimming happens after the length test, so the checks and the padding use the trimmed
        // text.
        aValue = aValue.Trim();
        int i;

        for (i = 0; i < aValue.Length; i++)
        {
          // 'A' accepts anything, 'E' needs a digit and 'L' needs a lowercase letter from 'a' to
          // 'z'. Any other format character is not checked.
          switch (aFormat[i])
          {
            case 'A': break;
            case 'E':
              if ((aValue[i] < '0') || (aValue[i] > '9'))
                return "";
              break;
            case 'L':
              if (((aValue[i] < 'a') || (aValue[i] > 'z')) || ((aValue[i] >= 'A') && (aValue[i] <= 'Z')))
                return "";
              break;
          }
        }

        if (aJustification == 1 /* droite */)
        {
          aRetour = "          " + aValue;
          aRetour = aRetour.Substring(aRetour.Length - aLongueur, aLongueur);
        }
        else
        {
          aRetour = aValue + "          ";
          aRetour = aRetour.Substring(0, aLongueur);
        }
      }

      return aRetour;
    }

    /// <summary>
    /// Runs aRequete, which must return the FORME, JUSTIFICATION and LONGUEUR columns, and formats
    /// aValue with the first row's rules. Returns "" when no row comes back.
    /// </summary>
    public static string FormatCode(DbConnection aConnexionDB, string aRequete, string aValue)
    {
      using (DbCommand aDbCommand = ConnexionSql.CreateDbCommand(aRequete, aConnexionDB))
      {
        using (DbDataReader aDbDataReader = aDbCommand.ExecuteReader())
        {
          if (aDbDataReader.HasRows)
          {
            aDbDataReader.Read();

            string aFormat = aDbDataReader.GetString(aDbDataReader.GetOrdinal("FORME"));
            int aJustification = Convert.ToInt32(aDbDataReader.GetValue(aDbDataReader.GetOrdinal("JUSTIFICATION")));
            int aLongueur = Convert.ToInt32(aDbDataReader.GetValue(aDbDataReader.GetOrdinal("LONGUEUR")));

            return VerifieFormat(aValue, aFormat, aLongueur, aJustification);
          }
        }
      }

      return "";
    }

    /// <summary>
    /// Seeds 15 empty rate rows for an establishment, with Indice 1 to 15, an empty risk code and a
    /// zero rate. The first failing insert stops the loop and raises a SystemException.
    /// </summary>
    public static void InitialisationTarificationAT(DbConnection aConnexionDB, string aCodeEtab)
    {
      try
      {
        for (int i = 1; i < 16; i++)
        {
          using (DbCommand aDbCommand = ConnexionSql.CreateDbCommand(
            "INSERT INTO T_TARIFICATIONAT ( CodeEtab, Indice, CodeRisque, TauxRisque ) VALUES ( ?, ?, ? , ? )",
            aConnexionDB))
          {
            ConnexionSql.NewParameter(aDbCommand, "@FCodeEtab", aCodeEtab);
            ConnexionSql.NewParameter(aDbCommand, "@FIndice", i);
            ConnexionSql.NewParameter(aDbCommand, "@FCodeRisque", "");
            ConnexionSql.NewParameter(aDbCommand, "@FTauxAT", 0);
            aDbCommand.ExecuteNonQuery();
          }
        }
      }
      catch
      {
        throw new SystemException("Probleme d'initialisation des tarifications AT");
      }
    }

    /// <summary>
    /// Tries a dot decimal separator first, whatever the culture, then the text as given, so "1.5"
    /// and "1,5" parse the same. Returns 0 when both attempts fail.
    /// </summary>
    public static double StrToDoubleMultiLanguage(string aValue)
    {
      double aDouble;

      // For example, "1,5" becomes "1.5" and parses as 1.5; only text the invariant culture
      // rejects falls back to the current culture.
      if (!double.TryParse(aValue.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out aDouble))
        double.TryParse(aValue, out aDouble);

      return aDouble;
    }

    /// <summary>
    /// Expects exactly eight digits: day, month, then four-digit year. Any other text throws a
    /// FormatException.
    /// </summary>
    public static DateTime StrToDateTimeFileDSN(string aValue)
    {
      return DateTime.ParseExact(aValue, "ddMMyyyy", null);
    }


    /// <summary>
    /// This helper and the next two add a parameter named "@" + aName, converting the text to a
    /// date, byte or double, and pass null through unconverted.
    /// </summary>
    public static void AddParamDate(DbCommand aDbCommand, string aName, string aValue)
    {
      if (aValue != null)
        ConnexionSql.NewParameter(aDbCommand, "@" + aName, StrToDateTimeFileDSN(aValue));
      else
        ConnexionSql.NewParameter(aDbCommand, "@" + aName, aValue);
    }

    public static void AddParamByte(DbCommand aDbCommand, string aName, string aValue)
    {
      if (aValue != null)
        ConnexionSql.NewParameter(aDbCommand, "@" + aName, Convert.ToByte(aValue));
      else
        ConnexionSql.NewParameter(aDbCommand, "@" + aName, aValue);
    }

    public static void AddParamDouble(DbCommand aDbCommand, string aName, string aValue)
    {
      if (aValue != null)
        ConnexionSql.NewParameter(aDbCommand, "@" + aName, StrToDoubleMultiLanguage(aValue));
      else
        ConnexionSql.NewParameter(aDbCommand, "@" + aName, aValue);
    }

    /// <summary>
    /// Returns the next contract id and advances the T_GeneratorID counter. A stored 7 returns 7
    /// and stores 8. With no counter row, it inserts one with 2 and returns 1, so the following
    /// call returns 2.
    /// </summary>
    public static int SelectIdContrat(DbConnection aConnexionDB)
    {
      using (DbCommand aDbCommand = ConnexionSql.CreateDbCommand(
        "Select Valeur FROM T_GeneratorID where Classe = 'T_HST_Contrat'", aConnexionDB))
      {
        using (DbDataReader aDbDataReader = aDbCommand.ExecuteReader())
        {
          if (aDbDataReader.HasRows)
          {
            aDbDataReader.Read();

            int I_Valeur = Convert.ToInt32(aDbDataReader.GetValue(aDbDataReader.GetOrdinal("Valeur")));
            // The counter is read: the reader is closed before the update runs on the connection.
            aDbDataReader.Close();

            using (DbCommand aDbCommandUpdateTable = ConnexionSql.CreateDbCommand(
              "Update T_GeneratorID set Valeur = ? where Classe = 'T_HST_Contrat'", aConnexionDB))
            {
              ConnexionSql.NewParameter(aDbCommandUpdateTable, "@Value", I_Valeur + 1);
              aDbCommandUpdateTable.ExecuteNonQuery();
            }

            return I_Valeur;
          }
        }

        using (DbCommand aDbCommandInsertTable =
          ConnexionSql.CreateDbCommand("Insert Into T_GeneratorID (Classe, Valeur)VALUES( 'T_HST_Contrat', 2) ",
            aConnexionDB)
        )
        {
          aDbCommandInsertTable.ExecuteNonQuery();
        }
      }

      return 1;
    }

    /// <summary>
    /// Maps a paid-leave fund code to a combo index: "97" uses the label "02", "98" uses "03", and
    /// codes in the list use "01". Any other code returns "".
    /// </summary>
    public static string CaisseCongePaye(string aComboBox, string aValue)
    {
      List<string> aListCodesCaisse = new List<string>() {
        "01", "02", "04", "07", "12", "15", "18", "20", "23", "24", "25", "26", "27", "34", "37"
      };
      switch (aValue)
      {
        case "97": return GetValueComboMessXml(aComboBox, "02");
        case "98": return GetValueComboMessXml(aComboBox, "03");
        default:
          if (aListCodesCaisse.Contains(aValue))
            return GetValueComboMessXml(aComboBox, "01");
          break;
      }

      return "";
    }

    /// <summary>
    /// Computes the two-digit key as 97 minus the number modulo 97. A remainder of 90 gives "07". A
    /// null number gives "00".
    /// </summary>
    public static string CleSecuriteSociale(string aCleSecurite)
    {
      if (aCleSecurite == null)
      {
        return "00";
      }


      // Replaces "2A" with "19" and "2B" with "18" so the number converts to a numeric value.
      aCleSecurite = aCleSecurite.Replace("2A", "19");
      aCleSecurite = aCleSecurite.Replace("2B", "18");
      string ret = (97 - (Convert.ToInt32(Convert.ToDouble(aCleSecurite) % 97))).ToString();
      if (ret.Length == 1)
      {
        ret = "0" + ret;
      }

      return ret;
    }

    /// <summary>
    /// Fonction permettant de calculer l'ancienneté en mois jusqu'à la période de paie en cours.
    /// </summary>
    public static int CalculMoisAnciennete(DbConnection aConnexion, string aDateAnciennete)
    {
      try
      {
        using (DbCommand aDbCommand = ConnexionSql.CreateDbCommand(
          "SELECT MoisEnCours, AnneeEnCours FROM T_PAI", aConnexion))
        {
          using (DbDataReader aDbDataReader = aDbCommand.ExecuteReader())
          {
            if (aDbDataReader.HasRows)
            {
              aDbDataReader.Read();
              int Mois_EnCours = Convert.ToInt32(aDbDataReader.GetValue(aDbDataReader.GetOrdinal("MoisEnCours")));
              int Annee_EnCours = Convert.ToInt32(aDbDataReader.GetValue(aDbDataReader.GetOrdinal("AnneeEnCours")));

              DateTime aDateDebut = StrToDateTimeFileDSN(aDateAnciennete);

              return ((Annee_EnCours - aDateDebut.Year) * 12) + (Mois_EnCours - aDateDebut.Month);
            }
          }
        }
      }
      catch
      {
        throw new SystemException("Probleme de lecture Code Pays Iso2");
      }

      return 0;
    }

    /// <summary>
    /// Returns, as ddMMyyyy, the last day of the second month after the current payroll month.
    /// Month 1 gives the last day of month 3. Returns null when T_PAI has no row.
    /// </summary>
    public static string CalculDateValidite(DbConnection aConnexion)
    {
      try
      {
        using (DbCommand aDbCommand =
          ConnexionSql.CreateDbCommand("SELECT MoisEnCours, AnneeEnCours FROM T_PAI", aConnexion))
        {
          using (DbDataReader aDbDataReader = aDbCommand.ExecuteReader())
          {
            if (aDbDataReader.HasRows)
            {
              aDbDataReader.Read();
              int Mois_EnCours = Convert.ToInt32(aDbDataReader.GetValue(aDbDataReader.GetOrdinal("MoisEnCours")));

              DateTime aDateFin =
                new DateTime(Convert.ToInt32(aDbDataReader.GetValue(aDbDataReader.GetOrdinal("AnneeEnCours"))),
                  Mois_EnCours,
                  1);
              // Going to the first of the month three months ahead and then back one day always
              // lands on a month's last day, whatever its length.
              aDateFin = aDateFin.AddMonths(3);
              aDateFin = aDateFin.AddDays(-1);
              Console.WriteLine(aDateFin.ToString("ddMMyyyy"));
              return aDateFin.ToString("ddMMyyyy");
            }
          }
        }
      }
      catch
      {
        throw new SystemException("Probleme de lecture Code Pays Iso2");
      }

      return null;
    }

    /// <summary>
    /// "G" pads on the right and truncates to aTailleChaine; any other value right-aligns, so "AB"
    /// with size 4 gives "  AB". The padding is ten spaces.
    /// </summary>
    public static string AjouteEspace(string aValue, string aAllignement, int aTailleChaine)
    {
      if (aAllignement == "G")
      {
        aValue = (aValue + "          ").Substring(0, aTailleChaine);
      }
      else
      {
        aValue = ("          " + aValue).Substring(("          " + aValue).Length - aTailleChaine, aTailleChaine);
      }

      return aValue;
    }
  }
}
