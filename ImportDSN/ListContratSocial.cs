/*
 * Holds the social contracts of one employee and writes each to the database. SaveInDB updates
 * contracts that already exist for the employee number and inserts the rest. Propage copies a
 * contract's id and reference onto every entry that shares its technical id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using System.Data.Common;

namespace ImportDSN
{
  public class ListContratSocial
  {
    public List<ContratSocialSalarie> FListContratSociaux = new List<ContratSocialSalarie>();

    public void Add(ContratSocialSalarie aContratSociaux)
    {
      FListContratSociaux.Add(aContratSociaux);
    }

    public void Clear()
    {
      FListContratSociaux.Clear();
    }

    public int Count()
    {
      return FListContratSociaux.Count();
    }

    public ContratSocialSalarie GetContratSocial(int aIndex)
    {
      return FListContratSociaux[aIndex];
    }

    public void SaveInDB(DbConnection aConnexionDb, int aNumSalarie)
    {
      for (int i = 0; i < Count(); i++)
      {
        if (FListContratSociaux[i].ExistInDb(aConnexionDb, aNumSalarie))
        {
          FListContratSociaux[i].UpdateInDB(aConnexionDb, aNumSalarie);
        }
        else
        {
          FListContratSociaux[i].InsertInDB(aConnexionDb, aNumSalarie);
        }
      }
    }

    public void Propage(ContratSocialSalarie aContratSocial)
    {
      for (int i = 0; i < Count(); i++)
      {
        // Every entry with the same IdTechnique is updated, not only the first.
        if (aContratSocial.IdTechnique == GetContratSocial(i).IdTechnique)
        {
          GetContratSocial(i).IdContratSocial = aContratSocial.IdContratSocial;
          GetContratSocial(i).Reference = aContratSocial.Reference;
        }
      }
    }
  }
}
