/*
 * Leave-counter synchronisation types: Compteur entries are read as XML under a Compteurs root,
 * per-entry results are written under Resultats, and CompteurToSend turns one input entry into a
 * JSON-shaped payload keyed by IdCompteur. SetObjetCompteur must run before that payload is sent,
 * because until then every id field is null and every count is zero.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace SeeConnector.Compteur
{
    /// <summary>
    /// Deriving from List lets XmlSerializer read a Compteurs root whose children are the Compteur
    /// elements named by XmlType on the item class.
    /// </summary>
    [XmlRoot("Compteurs")]
    public class ListCompteur : List<InputSynchroCompteur>
    {

    }

    [XmlType("Compteur")]
    [XmlRoot("Compteur")]
    public class InputSynchroCompteur
    {
        public string IdSalariePaie;
        public string IdSEE;
        public string Periode;
        public string Intitule;
        public string JoursPris;
        public string JoursAcquis;
    }

    public class ResponseSynchroCompteur : GenericResponse
    {
        public string link { get; set; }
        public object[] message { get; set; }

    }

    [XmlRoot("Resultats")]
    public class ResultatsSynchroCompteur : List<ResultSynchroCompteur>
    {

    }

    [XmlType("Resultat")]
    [XmlRoot("Resultat")]
    public class ResultSynchroCompteur : GenericResult
    {
        public string IdSalariePaie;

    }

    public class IdCompteur
    {
        public string idCompany;
        public string idPeriod;
        public string idUser;
        public string idCompanyLeaveVacationType;
    }

    class CompteurToSend
    {
        public IdCompteur id = new IdCompteur();
        public double nbTotalEarned;
        public double nbTotalTaken;
        public double nbDaysNonWorkedTotalEarned;
        public double nbDaysNonWorkedTotalTaken;
        public string nbTotalLostToday;
        public string leaveVacationTypeLabel;

        public void SetObjetCompteur(InputSynchroCompteur aCompteur,  string GUID, string aidSocieteSEE)
        {
            this.id.idCompany = aidSocieteSEE;
            this.id.idCompanyLeaveVacationType = this.id.idCompany;
            this.id.idPeriod = aCompteur.Periode;
            this.id.idUser = aCompteur.IdSEE;
            this.nbTotalEarned = System.Convert.ToDouble(aCompteur.JoursAcquis);
            if (this.nbTotalEarned < 0) {
                this.nbTotalEarned *= -1;
            }
            this.nbTotalTaken = System.Convert.ToDouble(aCompteur.JoursPris);
            if (this.nbTotalTaken <0) {
                this.nbTotalTaken *= -1;
            }
            this.nbTotalLostToday = "0";
            this.leaveVacationTypeLabel = aCompteur.Intitule;
        }
    }
}
