/*
 * Builds the JSON payload for one employee from an InputSynchroSalarie. SetObjetSalarie copies
 * text fields and turns numeric and label codes into the API's English values. It converts date
 * strings to long timestamps through TraitementDivers.GetTimeStamp and fills the nested lists of
 * organizations, address, phones, children, leave profiles, worked hours and contracts. Each
 * nested object gets its company id from its own constructor. Empty input strings are mapped to
 * null or skipped for several fields, and unknown codes leave the target null. The lists are only
 * ever appended to, so calling SetObjetSalarie twice on one instance duplicates every entry.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;

namespace SeeConnector.Salarie
{
    public class SalarieToSend
    {
        /// <summary>
        /// Null until SetObjetSalarie assigns it.
        /// </summary>
        public Company.company id;

        public string userLocale = "fr_FR";

        public string userGender;

        public string userFirstName;

        public string userLastName;

        public string userEmail;

        public string userSerial;

        public string socialSecurityNumber;

        public string userFunction;

        /// <summary>
        /// This and the other timestamp fields stay 0 when the source date string is empty.
        /// </summary>
        public long userBirthDay;

        public string userProfileLabel;

        public string userPayroll;

        public string userWorkCategory;

        public string userWorkLevel;

        public string userEchelon;

        public string qualification;

        public long userHiringDate;

        public long userDepartureDate;

        public string userMaritalStatus;

        public string nationality;

        public List<CompanyOrganizations> userCompanyOrganizations = new List<CompanyOrganizations>();

        public List<Address> userAddress = new List<Address>();

        public List < Telephone > userPhones = new List<Telephone>();

        public List<Children> userChildren = new List<Children>();

        public List<profilConge> userLeaveVacationProfiles = new List<profilConge>();

        public List<jsonHoraire> userWorkedHours = new List<jsonHoraire>();

        public List<jsonContrat> userWorkContracts = new List<jsonContrat>();

        /// <summary>
        /// Comes from QuotiteDeTravail, parsed as a double.
        /// </summary>
        public double workContractPackageNbUnit;

        public string workContractPackage;

        /// <summary>
        /// Genre, StatutMarital and each child's Genre go through Convert.ToInt32. Null text parses
        /// as 0, while empty or non-numeric text throws FormatException before the object is
        /// complete.
        /// </summary>
        public void SetObjetSalarie(InputSynchroSalarie aSalarie, string GUID, string IdSocieteSEE)
        {
            // One helper instance serves every date conversion in this call.
            TraitementDivers MyTrDivers = new TraitementDivers();

            id = new Company.company()
            {
                idCompany = IdSocieteSEE,
                idUser = aSalarie.IdSEE
            };

            // Sends a null idUser instead of an empty string; a null IdSEE already stays null.
            if (aSalarie.IdSEE == "")
            {
                id.idUser = null;
            }

            // Example: "1" gives mrs and null gives 0, so mister. Numbers outside 0 to 2 leave
            // userGender null.
            switch (Convert.ToInt32(aSalarie.Genre))
            {
                case 0:
                    userGender = "mister";
                    break;
                case 1:
                    userGender = "mrs";
                    break;

                case 2:
                    userGender = "miss";
                    break;
            }

            userFirstName = aSalarie.Prenom;
            userLastName = aSalarie.Nom;
            userEmail = aSalarie.Email;

            // mise à null des valeurs influentes sur SEE
            if (userEmail == "")
            {
                userEmail = null;
            }
           
            userSerial = aSalarie.Matricule;
            socialSecurityNumber = aSalarie.NumeroSecuriteSociale;
            userFunction = aSalarie.Fonction;
            // An empty birthday leaves userBirthDay at 0.
            if (aSalarie.DateAnniversaire != "")
            {
                userBirthDay = MyTrDivers.GetTimeStamp(aSalarie.DateAnniversaire);
            }
            userPayroll = aSalarie.Salaire;

            // Codes 5 and 6 both give "cohabitation"; 4 and every other number fall to the default
            // and leave the status null.
            switch (Convert.ToInt32(aSalarie.StatutMarital))
            {
                case 0:
                    userMaritalStatus = "single";
                    break;
                case 5:
                    userMaritalStatus = "cohabitation";
                    break;
                case 6:
                    userMaritalStatus = "cohabitation";
                    break;
                case 3:
                    userMaritalStatus = "divorced";
                    break;
                case 1:
                    userMaritalStatus = "maried";
                    break;
                case 2:
                    userMaritalStatus = "widower";
                    break;
                default:
                    break;
            }

            // Exact, case-sensitive comparison, so "cadre" falls to the default.
            switch (aSalarie.CategorieSalarie)
            {
                case "Cadre":
                    userWorkCategory = "frame";
                    break;
                case "Non Cadre":
                    userWorkCategory = "nonframe";
                    break;
                case "ETAM":
                    userWorkCategory = "etam";
                    break;
                case "Ouvrier":
                    userWorkCategory = "worker";
                    break;
                case "Direction":
                    userWorkCategory = "executive";
                    break;
                case "Stagiaire":
                    userWorkCategory = "trainee";
                    break;
                case "Apprenti":
                    userWorkCategory = "apprentice";
                    break;
                case "Autre":
                    userWorkCategory = "other";
                    break;
                default:
                    // rustine pour ne plus supprimer les valeurs de catégories avec une valeur inconnue.
                    userWorkCategory = null;
                    break;
            }
            userWorkLevel = aSalarie.Niveau;
            userEchelon = aSalarie.Echelon;
            qualification = aSalarie.Qualification;
            // Hiring and departure dates each stay 0 when their text is empty.
            if (aSalarie.DateEmbauche != "")
            {
                userHiringDate = MyTrDivers.GetTimeStamp(aSalarie.DateEmbauche);
            }
            if (aSalarie.DateSortie != "")
            {
                userDepartureDate = MyTrDivers.GetTimeStamp(aSalarie.DateSortie);
            }
            // Uses the current culture; null gives 0, and empty or non-numeric text throws.
            workContractPackageNbUnit = Convert.ToDouble(aSalarie.QuotiteDeTravail);
            nationality = aSalarie.Nationalite;
            userProfileLabel = aSalarie.ProfilUtilisateur;
            // Compared as text, so only exactly "20" or "21" match.
            switch (aSalarie.UniteTempsTravail)
            {
                case "20":
                    workContractPackage = "day";
                    break;
                case "21":
                    workContractPackage = "hour";
                    break;
                default:
                    // rustine pour ne plus supprimer les valeurs de catégories avec une valeur inconnue.
                    workContractPackage = null;
                    break;
            }

            // Five organization entries are always added, in fixed order: PRH, Départements,
            // Services, Unités, Etablissements. Each carries the raw input value as its item
            // label, even when that value is empty.
            CompanyOrganizations PRH = new CompanyOrganizations(id.idCompany,id.idUser,"PRH")
            {
                userCompanyOrganizationItemLabel = aSalarie.RaisonSociale
            };
            userCompanyOrganizations.Add(PRH);

            CompanyOrganizations Departement = new CompanyOrganizations(id.idCompany, id.idUser, "Départements")
            {
                userCompanyOrganizationItemLabel = aSalarie.Departement
            };
            userCompanyOrganizations.Add(Departement);

            CompanyOrganizations Service = new CompanyOrganizations(id.idCompany, id.idUser, "Services")
            {
                userCompanyOrganizationItemLabel = aSalarie.Service
            };
            userCompanyOrganizations.Add(Service);

            CompanyOrganizations Unite = new CompanyOrganizations(id.idCompany, id.idUser, "Unités")
            {
                userCompanyOrganizationItemLabel = aSalarie.Unite
            };
            userCompanyOrganizations.Add(Unite);

            CompanyOrganizations Etablissement = new CompanyOrganizations(id.idCompany, id.idUser, "Etablissements")
            {
                userCompanyOrganizationItemLabel = aSalarie.Etablissement
            };
            userCompanyOrganizations.Add(Etablissement);

            // Exactly one address is added, with type "perso" set by the Address constructor, even
            // when every address field is empty.
            Address NewAdresse = new Address(id.idCompany, id.idUser)
            {
                addressCountry = aSalarie.Pays,
                addressDetail = aSalarie.Adresse,
                addressZipCode = aSalarie.CodePostal,
                addressCity = aSalarie.Ville
            };
            userAddress.Add(NewAdresse);

            foreach (TelephonePaie UnTelephone in aSalarie.Telephones)
            {
                // condition pour ne traiter que les num tel renseigné
                if (UnTelephone.Numero != "")
                {
                    // Each phone kept gets the prefix code "33" from the Telephone constructor.
                    Telephone NewTelephone = new Telephone(id.idCompany, id.idUser)
                    {
                        phonesNumber = UnTelephone.Numero,
                        phonesType = UnTelephone.Type
                    };
                    userPhones.Add(NewTelephone);
                }

            }

            foreach (Enfant UnEnfant in aSalarie.enfants)
            {
                Children NewEnfant = new Children(id.idCompany, id.idUser)
                {
                    childrenFirstName = UnEnfant.Prenom,
                    childrenLastName = UnEnfant.Nom
                };
                // 0 gives male and 1 gives female; other numbers leave the gender null, and null
                // text parses as 0, so male.
                switch (Convert.ToInt32(UnEnfant.Genre))
                {
                    case 0:
                        NewEnfant.childrenGender = "male";
                        break;
                    case 1:
                        NewEnfant.childrenGender = "female";
                        break;
                }
                // An empty birthday leaves childrenBirthday at 0.
                if (UnEnfant.DateAnniversaire != "")
                {
                    NewEnfant.childrenBirthday = MyTrDivers.GetTimeStamp(UnEnfant.DateAnniversaire);
                }
                userChildren.Add(NewEnfant);
            }

            foreach (ProfilConges UnProfilConge in aSalarie.profilconges)
            {
                // earnRateMode "real" and the null end date come from the constructor; DateDebut
                // is converted without an empty check.
                profilConge NewProfilConge = new profilConge(id.idCompany, id.idUser)
                {
                    leaveVacationProfileLabel = UnProfilConge.Intitule,
                    leaveVacationProfileStartDate = MyTrDivers.GetTimeStamp(UnProfilConge.DateDebut)
                };
                userLeaveVacationProfiles.Add(NewProfilConge);
            }   

            foreach (Horaire UnHoraire in aSalarie.horaires)
            {
                jsonHoraire NewHoraire = new jsonHoraire(id.idCompany, id.idUser)
                {
                    userWorkedHoursLabel = UnHoraire.intitulehoraire,
                    workedHoursRateActivity = Convert.ToDouble(UnHoraire.tauxhoraire),
                    workedHoursStartDate = MyTrDivers.GetTimeStamp(UnHoraire.datedebut)                    
                };                
                userWorkedHours.Add(NewHoraire);
            }

            foreach (Contrat UnContrat in aSalarie.contrats)
            {
                jsonContrat NewContrat = new jsonContrat(id.idCompany, id.idUser);
                // Compared upper-cased but stored in its original casing: "cdd" matches and is
                // stored as "cdd", while "Interim" becomes "Autre". A null Intitule throws here.
                switch (UnContrat.Intitule.ToUpper())
                {
                    case "CDI":
                        NewContrat.userWorkContractLabel = UnContrat.Intitule;
                        break;
                    case "CDD":
                        NewContrat.userWorkContractLabel = UnContrat.Intitule;
                        break;
                    default:
                        NewContrat.userWorkContractLabel = "Autre";
                        break;
                }
                // Keeps the raw DateEmbauche text rather than a timestamp.
                NewContrat.applicationDate = UnContrat.DateEmbauche;
                NewContrat.workContractStartDate = MyTrDivers.GetTimeStamp(UnContrat.DateDebut);

                // condition si le salarié est en contrat CDD
                if (UnContrat.DateFin!="")
                {
                    NewContrat.workContractEndDate = MyTrDivers.GetTimeStamp(UnContrat.DateFin);
                }
                // Without a DateFin, the end date stays null as set by the constructor.
                userWorkContracts.Add(NewContrat);
            }
        }

    }

    /// <summary>
    /// Personal address entry: the two-argument constructor sets idCompany and addressType "perso",
    /// and newone stays false.
    /// </summary>
    public class Address
    {
        public Company.company id = new Company.company();

        public Address()
        {
        }

        public Address(String aId, string aIdUser)
        {
            id.idCompany = aId;
            addressType = "perso";
        }
        public string addressType;

        public string addressCountry;

        public bool newone;

        public string addressDetail;

        public string addressCity;

        public string addressZipCode;
    }


    /// <summary>
    /// Phone entry: the two-argument constructor sets idCompany and prefix "33"; SetObjetSalarie
    /// never fills phonesComment.
    /// </summary>
    public class Telephone
    {
        public Company.company id = new Company.company();

        public Telephone()
        {
        }

        public Telephone(string aId, string aIdUser)
        {
            id.idCompany = aId;
            phonesPrefixCode = "33";
        }

        public string phonesType;

        public string phonesPrefixCode;

        public string phonesNumber;

        public string phonesComment;

    }

    /// <summary>
    /// Child entry; childrenBirthday stays 0 unless a birthday was given.
    /// </summary>
    public class Children
    {
        public Company.company id = new Company.company();

        public long childrenBirthday;

        public string childrenFirstName;

        public string childrenGender;

        public string childrenLastName;

        public Children()
        {
        }

        public Children(string aId, string aIdUser)
        {
            id.idCompany = aId;
        }
    }

    /// <summary>
    /// Leave-profile entry; the end date is a string left null by the two-argument constructor.
    /// </summary>
    public class profilConge
    {
        public Company.company id = new Company.company();

        public profilConge()
        {
        }

        public profilConge(string aId, string aIdUser)
        {
            id.idCompany = aId;
            earnRateMode = "real";
            leaveVacationProfileEndDate = null;
        }

        public string leaveVacationProfileLabel;

        public string earnRateMode;

        public string leaveVacationProfileEndDate;

        public long leaveVacationProfileStartDate;
    }

    /// <summary>
    /// Worked-hours entry; workedHoursEndDate is nullable so it can stay null, while the start date
    /// is always a timestamp.
    /// </summary>
    public class jsonHoraire
    {
        public Company.company id = new Company.company();

        public jsonHoraire()
        {
        }

        public jsonHoraire(string aId, string aIdUser)
        {
            id.idCompany = aId;
            workedHoursEndDate = null;
        }
        public string userWorkedHoursLabel;

        public double workedHoursRateActivity;

        public long workedHoursStartDate;

        public long? workedHoursEndDate;
    }


    /// <summary>
    /// Contract entry with no id field; the end date is nullable and stays null unless DateFin is
    /// given.
    /// </summary>
    public class jsonContrat
    {
        public jsonContrat()
        {
        }

        public jsonContrat(string aId, string aIdUser)
        {
            workContractEndDate = null;
        }
        /// <summary>
        /// These three fields are sent as fixed "0" strings; SetObjetSalarie does not change them.
        /// </summary>
        public string userDirectoryObjectId = "0";

        public string workContractCategory = "0";

        public string workContractEndReason = "0";

        public string userWorkContractLabel;   

        public string applicationDate;

        public long workContractStartDate;

        public long? workContractEndDate;
    }
}
