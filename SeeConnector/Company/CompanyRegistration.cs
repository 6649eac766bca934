/*
 * Data shapes for creating a company: an XML input with root Societe, a JSON response whose
 * message list carries the created company's identifiers and keys, and an XML result with root
 * Resultat holding the SEE account value.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SeeConnector.Company
{
    [XmlRoot("Societe")]
    public class InputFormCreateCompany 
    {
        public string RaisonSociale;
        public string Email;
        public string NbEmploye;
        public string Guid;
       
    }

    public class ResponseCreateCompany : GenericResponse
    {
        public string link { get; set; }
        public IList<RetourMessage> message { get; set; }
        public int totalCount { get; set; }
    }

    public class RetourMessage
    {
        public string apiUserEmail;
        public string cnyEndAccess;
        public string idCnyCreated;
        public company idUser;
        public string publicKeyAzuneed;
        public string temporaryReferentEmail; 
    }


    [XmlRoot("Resultat")]
    public class ResultCreateCompany : GenericResult
    {
        public string CompteSEE { get; set; }

        public ResultCreateCompany()
        {

        }

        /// <summary>
        /// Sets CompteSEE from the argument; the empty constructor above stays because
        /// XmlSerializer needs a parameterless one to build the object on read.
        /// </summary>
        public ResultCreateCompany(string compteSEE)
        {
            this.CompteSEE = compteSEE;
        }

    }
}
