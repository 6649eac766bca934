/*
 * Runs one import from start to finish: the file is loaded and split into elements, the SIREN is
 * checked, the whole company is extracted into memory, and only then is it written to the database
 * through a fixed series of updates. It returns false for a SIREN mismatch and for any exception
 * in those steps, and the finally closes the file in every case.
 */
using System;
using System.Data.Common;
namespace ImportDSN
{
    public class MainImportDSN
    {
        public bool ImporteFichierDsnDansLaPaie(string aConnexionString,string aFileName,string aSiren,string aFileNameMess)
        {
            // These objects are built before the try, so a failure while creating them is thrown
            // to the caller instead of giving false.
            LectureFichierDSN MyLecteurFichier = new LectureFichierDSN();
            ConnexionSql MyConnection = new ConnexionSql(aConnexionString);
            Societe MySociete = new Societe();
            try
            {
                FonctionGenerale.MessFileName = aFileNameMess;
                MyLecteurFichier.LoadFile(aFileName);
                MyLecteurFichier.DecompositionFichier();
                if (MyLecteurFichier.GoodSiren(aSiren))
                {
                    Console.WriteLine("Debut Lecture Fichier");
                    MyLecteurFichier.ExtractSociete(MySociete);
                    Console.WriteLine("Fin Lecture Fichier");
                    MyConnection.UpdateSocieteInDB(MySociete);
                    MySociete.MajConvensionCollective(MyConnection);
                    MySociete.MajEtablissement(MyConnection);
                    MySociete.MajContratsSociaux(MyConnection);
                    MySociete.MajTarificationAT(MyConnection);
                    MySociete.PropageTarificationATAuSalarie();
                    MySociete.MajFichePersonnel(MyConnection);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
            finally
            {
                MyLecteurFichier.CloseFile();
            }
            
            
        }
    }

}
