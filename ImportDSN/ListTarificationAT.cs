/*
 * Holds an establishment's work-accident rate entries, each with an index, risk code, rate and
 * "new" flag. Entries come from a database reader or from Add. TableIsInitialise seeds the table
 * with 15 blank rows when the establishment has none. IndexationListTarificationAT numbers entries
 * still at index 0, and SaveListInDBPaie writes the new ones among the first 15.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;

namespace ImportDSN
{
  public class ListTarificationAT
  {
    public List<TarificationAT> FListTarificationAT = new List<TarificationAT>();

    public int Count()
    {
      return FListTarificationAT.Count();
    }

    public void Clear()
    {
      FListTarificationAT.Clear();
    }

    public void Add(int aIndice, string aCodeEtab, string aCodeRisque, string aTaux, bool aNouveau = false)
    {
      Console.WriteLine("Debut : Add dans la liste TarificationAT : " + aCodeRisque + aTaux);
      ImportDSN.TarificationAT aTarificationAT = new ImportDSN.TarificationAT(aIndice, aCodeEtab, aCodeRisque, aTaux, aNouveau);
      FListTarificationAT.Add(aTarificationAT);
      Console.WriteLine("Fin : Add dans la liste TarificationAT");
    }

    public void Add(TarificationAT aTarificationAT)
    {
      FListTarificationAT.Add(aTarificationAT);
    }

    public TarificationAT Get(int aIndex)
    {
      return FListTarificationAT[aIndex];
    }

    public void TableIsInitialise(DbConnection aConnexionDB, string aCodeEtab)
    {
      try
      {
        using (DbCommand aSelectDbCommand = ConnexionSql.CreateDbCommand(
          "SELECT CASE WHEN EXISTS(SELECT * FROM T_TARIFICATIONAT where CodeEtab=?) THEN 1 ELSE 0 END",
          aConnexionDB))
        {
          ConnexionSql.NewParameter(aSelectDbCommand, "@FCodeEtab", aCodeEtab);
          // The CASE query yields 1 or 0, and the scalar is cast straight to int.
          if ((int)aSelectDbCommand.ExecuteScalar() == 0)
          {
            FonctionGenerale.InitialisationTarificationAT(aConnexionDB, aCodeEtab);
          }
        }
      }
      catch
      {
        throw new SystemException("Probleme de controle de l'existance pour les tarifications AT");
      }
    }

    /// <summary>
    /// Matches the risk code exactly and compares rates as numbers, with a null rate counting as
    /// "0". So a stored "1,5" matches "1.50".
    /// </summary>
    public bool ExistTarificationAT(string aCodeRisque, string aTauxRisque)
    {
      Console.WriteLine("1 : " + aCodeRisque + ":" + (aTauxRisque == null ? "0" : aTauxRisque));
      int i = (FListTarificationAT.Where(MyElementTarificationAT =>
          (MyElementTarificationAT.FCodeRisque == aCodeRisque) &&
          (FonctionGenerale.StrToDoubleMultiLanguage(MyElementTarificationAT.FTauxRisque == null
             ? "0"
             : MyElementTarificationAT.FTauxRisque) ==
           FonctionGenerale.StrToDoubleMultiLanguage(aTauxRisque == null ? "0" : aTauxRisque)))).Count();
      Console.WriteLine("2 : " + i);
      if (i == 0)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Gives each entry at index 0 the lowest positive index not yet used. The counter is not reset
    /// between entries. With indices [1,0,3,0], the second entry gets 2 and the fourth gets 4.
    /// </summary>
    public void IndexationListTarificationAT()
    {
      int cpt = 1;

      for (int i = 0; i < FListTarificationAT.Count(); i++)
      {
        if (FListTarificationAT[i].FIndice == 0)
        {
          while (FListTarificationAT.Exists(x => x.FIndice == cpt))
          {
            cpt++;
          }

          FListTarificationAT[i].FIndice = cpt;
        }
      }
    }


    public void LoadDbData(DbCommand aCommandRequete)
    {
      try
      {
        using (DbDataReader aDbDataReader = aCommandRequete.ExecuteReader())
        {
          if (aDbDataReader.HasRows)
          {
            while (aDbDataReader.Read())
            {
              // Indice is read as a byte and TauxRisque as a float turned to text in the current
              // culture. Loaded entries are marked as not new.
              Add(aDbDataReader.GetByte(aDbDataReader.GetOrdinal("Indice")),
                aDbDataReader.GetString(aDbDataReader.GetOrdinal("CodeEtab")),
                aDbDataReader.GetString(aDbDataReader.GetOrdinal("CodeRisque")),
                aDbDataReader.GetFloat(aDbDataReader.GetOrdinal("TauxRisque")).ToString(),
                false);
            }
          }
        }
      }
      catch
      {
        throw new SystemException("Probleme de lecture des tarification AT");
      }
    }

    /// <summary>
    /// Only entries 0 to 14 are considered, since the loop stops after index 14. Only those flagged
    /// new are written.
    /// </summary>
    public void SaveListInDBPaie(DbConnection aConnexionDB)
    {
      for (int i = 0; i < Count(); i++)
      {
        if (FListTarificationAT[i].Nouveau)
        {
          FListTarificationAT[i].UpdateTarificationInexistanteInDB(aConnexionDB);
        }

        if (i >= 14)
        {
          break;
        }
      }
    }
  }
}
