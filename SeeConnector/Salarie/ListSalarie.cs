/*
 * XML input for employee synchronization: a <Salaries> root holding <Salarie> elements. Each
 * element has scalar fields kept as strings and nested lists for phones, children, leave profiles,
 * schedules and contracts. SalarieToSend.SetObjetSalarie turns these strings into the JSON
 * payload, parsing codes, numbers and dates along the way.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace SeeConnector.Salarie
{
    [XmlRoot("Salaries")]
    public class ListSalarie : List<SeeConnector.Salarie.InputSynchroSalarie>
    { }

    [XmlRoot("Salarie"), XmlType("Salarie")]
    public class InputSynchroSalarie
    {
        /// <summary>
        /// An empty value is sent on as a null idUser.
        /// </summary>
        public string IdSEE;

        public string IdSalariePaie;

        public string RaisonSociale;

        /// <summary>
        /// Numeric code as text: "0", "1" and "2" map to mister, mrs and miss; empty or non-numeric
        /// text throws when parsed.
        /// </summary>
        public string Genre;

        public string Nom;

        public string Prenom;

        public string Email;

        public string Matricule;

        public string NumeroSecuriteSociale;

        public string Fonction;

        public string DateAnniversaire;

        public string ProfilUtilisateur;

        public string Salaire;

        /// <summary>
        /// Matched case-sensitively against fixed labels such as "Cadre" or "Non Cadre"; any other
        /// text gives a null category.
        /// </summary>
        public string CategorieSalarie;

        public string Niveau;

        public string Echelon;

        public string Qualification;

        public string DateEmbauche;

        public string DateSortie;

        /// <summary>
        /// Codes: 0 single, 1 maried, 2 widower, 3 divorced, 5 and 6 cohabitation; any other number
        /// leaves the status null.
        /// </summary>
        public string StatutMarital;

        public string Nationalite;

        public string Departement;

        public string Unite;

        public string Service;

        public string Etablissement;

        public string QuotiteDeTravail;

        public string Pays;

        public string Adresse;

        public string Ville;

        public string CodePostal;

        /// <summary>
        /// "20" means day and "21" means hour; anything else gives null.
        /// </summary>
        public string UniteTempsTravail;

        /// <summary>
        /// These lists are created at construction, so a &lt;Salarie&gt; without such elements
        /// still has empty lists for the loops in SetObjetSalarie to iterate.
        /// </summary>
        [XmlArrayItem("Telephone"), XmlArray("Telephones")]
        public List<TelephonePaie> Telephones = new List<TelephonePaie>();

        [XmlArrayItem("Enfant"), XmlArray("Enfants")]
        public List<Enfant> enfants = new List<Enfant>();

        [XmlArrayItem("ProfilConges"), XmlArray("ProfilsConges")]
        public List<ProfilConges> profilconges =new List<ProfilConges>();

        [XmlArrayItem("Horaire"), XmlArray("Horaires")]
        public List<Horaire> horaires = new List<Horaire>();

        [XmlArrayItem("Contrat"), XmlArray("Contrats")]
        public List<Contrat> contrats = new List<Contrat>();

    }


    public class TelephonePaie
    {
        public string Numero;

        public string Type;
    }

    public class Enfant
    {
        public string Genre;
        public string Nom;
        public string Prenom;
        public string DateAnniversaire;
    }

    public class ProfilConges
    {
        public string Intitule;

        public string DateDebut;
    }

    public class Horaire
    {

        public string intitulehoraire;

        public string datedebut;

        public string tauxhoraire;
    }
     
    public class Contrat
    {
        public string DateEmbauche;
        public string DateDebut;
        public string DateFin;
        public string Intitule;
    }
}
