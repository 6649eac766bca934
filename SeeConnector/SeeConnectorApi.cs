/*
 * Sends requests to the SEE REST server and turns its JSON replies into XML results. A session set
 * through SessionManager must exist first: each request takes its environment from it and
 * Authentification its company. An ApiCall subclass parses its XML input; SendRequest adds
 * headers, then sends one body or one request per list item, each reply parsed into ResponseType
 * or else GenericResponse. Result maps replies through GetOneObjectResult and ProcessObjectResult,
 * or through the downloaded error catalogue on error, and writes UTF-8 XML.
 * ApiCallWithAuthentification logs on first and adds its token to each request.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using System.Net;
using System.Text;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Crypto.Engines;
using SeeConnector.Company;

namespace SeeConnector
{
    // Modèle de retour provenant de l'API SEE
    public class GenericResponse
    {
        /// <summary>
        /// Code is the server's own result code, which the logon compares with 2000; Status counts
        /// as an error from 400 up, and DesarializeResponse sets it to 999 when a body fits neither
        /// the call's response type nor this one.
        /// </summary>
        public int Code { get; set; }
        public int Status { get; set; }
    }

    // Modèle de retour de l'API SeeConnector
    public class GenericResult
    {
        /// <summary>
        /// CodeRetour and Status are copied from the matching GenericResponse; Message is filled
        /// only on the error paths of Result, from ErrorTranslator.
        /// </summary>
        public int CodeRetour { get; set; }
        public int Status { get; set; }
        public string Message { get; set; }
    }

    // API Generic pour les appels HTTP/HTTPS
    public abstract class ApiCall : IDisposable
    {
        /// <summary>
        /// One client per call: headers set through AddHeader, RemoveHeader and SetContentHeader
        /// are its default headers and go out with every request it sends until PostAsJsonAsync
        /// clears them.
        /// </summary>
        private HttpClient client = new HttpClient();
        /// <summary>
        /// Rebuilt by SetURL_Type_Request on each send; Dispose releases the one held last.
        /// </summary>
        private HttpRequestMessage Request;
        /// <summary>
        /// Path appended to the environment's base URL, such as logon/authWithCryptedKey for
        /// Authentification.
        /// </summary>
        protected abstract string Method { get; set; }
        protected abstract TypeHttpRequest TypeRequest { get; }
        protected object inputData;
        /// <summary>
        /// Single-mode reply: the parsed ResponseType object, a GenericResponse after a parse
        /// failure or a refused logon, or null when a send failed.
        /// </summary>
        protected object Response;
        /// <summary>
        /// Set only by SendRequest in list mode; Result tests it for null to choose between list
        /// and single output.
        /// </summary>
        protected List<DataSendResult> ListResponse;
        /// <summary>
        /// InputType is the XML type the input string is parsed into, ResponseType the JSON type of
        /// each reply and ResultType the XML type Result writes; in list mode ResultType must be a
        /// creatable list.
        /// </summary>
        protected abstract Type InputType { get; }
        protected abstract Type ResponseType { get; set; }
        protected abstract Type ResultType { get; set; }
        /// <summary>
        /// Pairs one input item with the payload built from it; in list mode GetBody returns these
        /// and only DataSend is posted.
        /// </summary>
        protected class InputDataSend
        {
            public object InputData;
            public object DataSend;
            public InputDataSend(object inputData, object dataSend)
            {
                this.InputData = inputData;
                this.DataSend = dataSend;
            }
        }

        /// <summary>
        /// One list-mode item with its reply, which is null when the send for that item failed.
        /// </summary>
        protected class DataSendResult
        {
            public InputDataSend DataSend { get; }
            public object Result { get; }

            public DataSendResult(InputDataSend dataSend, object result)
            {
                this.DataSend = dataSend;
                this.Result = result;
            }
        }


        /// <summary>
        /// inputData must not be null, since the log line calls Replace on it.
        /// </summary>
        public ApiCall(string inputData)
        {
            LogFactory.Debug($"ApiCall => ClassName : {GetType()}\r\ninputData : {(inputData.Replace("\r\n", ""))}");
            try
            {
                // InputType is abstract yet read here in the base constructor; an override set by
                // an initializer already holds its value, as C# runs derived initializers first.
                // Calling through reflection on the runtime type reaches any override of the
                // generic method, and a parse error arrives wrapped in a
                // TargetInvocationException.
                this.inputData =
                    GetType().GetMethod("TransformInputStringToObject",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .MakeGenericMethod(new Type[] { InputType })
                    .Invoke(this, new object[] { inputData });
            }
            catch (Exception ex)
            {
                throw new Exception("TransformInputStringToObject failed", ex);
            }
        }

        /// <summary>
        /// The object is serialized as InputType before being stored, so an object that serializer
        /// cannot write throws here rather than at send time.
        /// </summary>
        public ApiCall(object inputData)
        {
            XmlSerializer InputSeralizer = new XmlSerializer(InputType);

            using (var textWriter = new TraitementDivers.Utf8StringWriter())
            {
                InputSeralizer.Serialize(textWriter, inputData);
                textWriter.ToString();
            }

            this.inputData = inputData;
        }

        /// <summary>
        /// Returns an IList of InputDataSend for one request per item, or else a single body
        /// object, which may be null.
        /// </summary>
        protected abstract object GetBody();
        /// <summary>
        /// Receives the DataSendResult in list mode and the parsed reply in single mode; the object
        /// it returns must derive from GenericResult.
        /// </summary>
        protected abstract object GetOneObjectResult(object OneResponse);

        /// <summary>
        /// Null unless a subclass creates it in InitProgressBar; InitProgress accepts null,
        /// UpdateProgress does not.
        /// </summary>
        protected IFormProgress FormProgress { get; set; }

        /// <summary>
        /// Called first by SendRequest to put headers on the client; SendRequest does not use the
        /// returned string.
        /// </summary>
        protected virtual string GetHeader()
        {
            return "";
        }

        /// <summary>
        /// Default parse reads the whole string as XML of type T; Authentification overrides it to
        /// return default.
        /// </summary>
        protected virtual T TransformInputStringToObject<T>(string inputString)
        {
            LogFactory.Debug("Input data : " + (inputString.Replace("\r\n", "")));

            using (StringReader InputReader = new StringReader(inputString))
            {
                return SeeConnector.TraitementDivers.DeserializeXML<T>(InputReader);
            }
        }

        /// <summary>
        /// Hook for a successful reply; by default the result built by GetOneObjectResult is
        /// returned unchanged.
        /// </summary>
        protected virtual object ProcessObjectResult(object objectResult, object OneResponse)
        {
            return objectResult;
        }

        private string GetUrl(Environnement env)
        {
            TraitementDivers utilitaires = new TraitementDivers();
            return utilitaires.GetUrl(env);
        }
        /// <summary>
        /// The URL is the base plus aRequestName, so a base ending in /rest/ with
        /// logon/authWithCryptedKey gives .../rest/logon/authWithCryptedKey. PATCH is built from
        /// its method name.
        /// </summary>
        private void SetURL_Type_Request(TypeHttpRequest aType, string aRequestName, Environnement env)
        {
            switch (aType)
            {
                case TypeHttpRequest.Get:
                    this.Request = new HttpRequestMessage(HttpMethod.Get, this.GetUrl(env) + aRequestName);
                    break;
                case TypeHttpRequest.Put:
                    Request = new HttpRequestMessage(HttpMethod.Put, this.GetUrl(env) + aRequestName);
                    break;
                case TypeHttpRequest.Post:
                    this.Request = new HttpRequestMessage(HttpMethod.Post, this.GetUrl(env) + aRequestName);
                    break;
                case TypeHttpRequest.Patch:
                    this.Request = new HttpRequestMessage(new HttpMethod("PATCH"), this.GetUrl(env) + aRequestName);
                    break;
            }
        }
        /// <summary>
        /// Each call adds one more Accept value to the client's defaults.
        /// </summary>
        public void SetContentHeader()
        {
            string media_type = "application/json";
            this.client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(media_type));
        }
        /// <summary>
        /// HttpHeaders.Add on a name already present appends a second value rather than replacing
        /// the first.
        /// </summary>
        public void AddHeader(string aName, string aValue)
        {
            this.client.DefaultRequestHeaders.Add(aName, aValue);
        }

        public void RemoveHeader(string aName)
        {
            this.client.DefaultRequestHeaders.Remove(aName);
        }

        /// <summary>
        /// Sends the current Request with no body and returns the reply text; the HTTP status code
        /// is not checked here, only the body is passed on. Any failure is wrapped as ExecuteASync
        /// failed.
        /// </summary>
        public async Task<string> ExecuteASync()
        {
            try
            {
                LogFactory.Debug($"ExecuteASync => Header : {string.Join(", ", this.client.DefaultRequestHeaders.Select(h => h.Key))}");

                // SendOneRequest blocks on .Result, so continuing without the captured context
                // keeps that wait from deadlocking on a UI thread.
                HttpResponseMessage response = await this.client.SendAsync(this.Request).ConfigureAwait(false);
                string result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                LogFactory.Debug("ExecuteASync => response : " + (result.Replace("\r\n", "")));

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception($"ExecuteASync failed : ", ex);
            }
        }
        /// <summary>
        /// Serializes aBody to JSON and posts it as a multipart form with one part named jsonData;
        /// the third Add argument is that part's file name. Used for both POST and PATCH.
        /// </summary>
        public async Task<string> PostAsJsonAsync<T>(T aBody)
        {
            JavaScriptSerializer ser = new JavaScriptSerializer();

            LogFactory.Debug("PostAsJsonAsync => Call GetBody()");
            StringContent body = new StringContent(ser.Serialize(aBody));

            string bodyString = await body.ReadAsStringAsync().ConfigureAwait(false);
            LogFactory.Debug($"PostAsJsonAsync => Header : {string.Join(", ", this.client.DefaultRequestHeaders.Select(h => h.Key))}\r\nBody : {bodyString.Replace("\r\n", "")}");


            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(new StringContent(bodyString), "jsonData", "text/plain");

            this.Request.Content = form;

            HttpResponseMessage response = await this.client.SendAsync(this.Request).ConfigureAwait(false);

            string result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            LogFactory.Debug("PostAsJsonAsync => response : " + (result.Replace("\r\n", "")));

            // Removes every default header, Accept and tokens included, so each post starts bare;
            // an exception from SendAsync leaves this line unreached and the headers in place.
            this.client.DefaultRequestHeaders.Clear();

            return result;
        }
        /// <summary>
        /// Needs SendRequest first. In list mode one result per item is gathered into a new
        /// ResultType list; otherwise one result is built from Response. Either way the output is
        /// XML and the progress bar is finished before returning.
        /// </summary>
        public string Result()
        {
            XmlSerializer ResultSerializer = new XmlSerializer(ResultType);

            LogFactory.Debug("Result => Call GetOneObjectResult()");

            if (ListResponse != null)
            {
                object result = Activator.CreateInstance(ResultType);

                foreach (DataSendResult dataSendResult in ListResponse)
                {
                    try
                    {
                        // A null Result, from a failed send, throws at the GenericResponse cast;
                        // the catch logs it and the item is left out of the list.
                        object oneResponse = GetOneObjectResult(dataSendResult);
                        (oneResponse as GenericResult).CodeRetour = (dataSendResult.Result as GenericResponse).Code;
                        (oneResponse as GenericResult).Status = (dataSendResult.Result as GenericResponse).Status;

                        // A bare GenericResponse means the reply fitted no ResponseType or came
                        // from a refused logon; with a parsed reply, a Status of 400 or more still
                        // counts as an error. So Status 404 takes its message from the catalogue,
                        // while Status 200 goes to ProcessObjectResult.
                        if ((dataSendResult.Result.GetType() == typeof(GenericResponse))
                            || ((dataSendResult.Result as GenericResponse).Status >= 400))
                        {
                            (oneResponse as GenericResult).Message = ErrorTranslator.GetErrorMessage(GetType(), (oneResponse as GenericResult).CodeRetour);
                            (result as IList).Add(oneResponse);
                        }
                        else
                        {
                            (result as IList).Add(
                                ProcessObjectResult(dataSendResult, (oneResponse))
                                );
                        }
                    }
                    catch (Exception Ex1)
                    {
                        // A failing item is logged at debug level and the remaining items still go
                        // through.
                        LogFactory.Debug(string.Format("ApiCall => Result : {0} ", GetType()), Ex1);
                    }
                }
                // Utf8StringWriter makes the XML declaration name utf-8 instead of the utf-16 a
                // plain StringWriter reports.
                using (var textWriter = new TraitementDivers.Utf8StringWriter())
                {
                    ResultSerializer.Serialize(textWriter, result);
                    FinishProgressBar();
                    return textWriter.ToString();
                }
            }
            else
            {
                // Single mode. For Authentification, Response may also be null when GetBody
                // returned null and no request was sent. A bare GenericResponse (a refused logon)
                // fits no call's own response type, so a single Resultat is made for its error.
                object result = Response.GetType() == typeof(GenericResponse) && typeof(GenericResult).IsAssignableFrom(ResultType)
                    ? Activator.CreateInstance(ResultType) : GetOneObjectResult(Response);
                // Error path: code, status and a translated message are written onto the result.
                // An unparseable body, for instance, leaves Code 0 and Status 999, so the message
                // is looked up for this type with code 0.
                if ((Response.GetType() == typeof(GenericResponse))
                     || ((Response as GenericResponse).Status >= 400))
                {
                    (result as GenericResult).CodeRetour = (Response as GenericResponse).Code;
                    (result as GenericResult).Status = (Response as GenericResponse).Status;
                    (result as GenericResult).Message = ErrorTranslator.GetErrorMessage(GetType(), (result as GenericResult).CodeRetour);
                }
                else
                {
                    result = ProcessObjectResult(result, Response);
                }
                using (var textWriter = new TraitementDivers.Utf8StringWriter())
                {
                    ResultSerializer.Serialize(textWriter, result);
                    FinishProgressBar();
                    return textWriter.ToString();
                }
            }

        }

        /// <summary>
        /// Parses a reply first as ResponseType, then as GenericResponse, logging each failure; if
        /// both fail, a GenericResponse with Code 0 and Status 999 is returned.
        /// </summary>
        private object DesarializeResponse(string Result)
        {
            JavaScriptSerializer ser = new JavaScriptSerializer();
            try
            {
                return ser.Deserialize(Result, ResponseType);
            }
            catch (Exception Ex)
            {
                GenericResponse result;
                try
                {
                    LogFactory.Error("DesarializeResponse failed." +
                        "Request response: " +
                        Result.Replace("\r\n", ""),
                        Ex);
                    result = (GenericResponse)ser.Deserialize(Result, typeof(GenericResponse));
                }
                catch (Exception ex1)
                {
                    LogFactory.Error("DesarializeResponse failed." +
                        "Request response: " +
                        Result.Replace("\r\n", ""),
                        ex1);
                    result = new GenericResponse();
                    result.Status = 999;
                }
                return result;
            }
        }

        /// <summary>
        /// Does nothing without a form; otherwise sets titles and range and shows it.
        /// </summary>
        protected void InitProgress(string Titre, string Libelle, int minValue = 0, int maxValue = 100)
        {
            if (this.FormProgress != null)
            {
                this.FormProgress.SetTitre(Titre);
                this.FormProgress.SetLibelle(Libelle);
                this.FormProgress.SetMinValue(minValue);
                this.FormProgress.SetMaxValue(maxValue);
                this.FormProgress.ShowProgress();
            }
        }

        protected void UpdateProgress(string Titre, string Libelle, int progress)
        {
            this.FormProgress.SetTitre(Titre);
            this.FormProgress.SetLibelle(Libelle);
            this.FormProgress.SetValue(progress);
            this.FormProgress.ShowProgress();
        }

        /// <summary>
        /// Needs a current session, since the request URL is built from its Env. GET sends no body;
        /// POST and PATCH send dataToSend as a multipart JSON form.
        /// </summary>
        protected virtual void SendOneRequest(object dataToSend)
        {
            // A failed send leaves no response, so an item is not given the previous one's.
            this.Response = null;
            string result = "";
            this.SetURL_Type_Request(
                this.TypeRequest,
                this.Method,
                SessionManager.GetCurrentSession().Env
                );

            switch (this.TypeRequest)
            {
                case TypeHttpRequest.Get:
                    // Blocking on .Result wraps a failure in an AggregateException, which leaves
                    // this method before Response is assigned.
                    result = this.ExecuteASync().Result;
                    break;
                case TypeHttpRequest.Post:
                    result = this.PostAsJsonAsync(dataToSend).Result;
                    break;
                case TypeHttpRequest.Patch:
                    result = this.PostAsJsonAsync(dataToSend).Result;
                    break;
            }

            // A reply that parses into neither type becomes the Status 999 response rather than an
            // exception.
            this.Response = this.DesarializeResponse(result);
        }

        /// <summary>
        /// Headers come first so every request carries them. With a list body each item is sent in
        /// turn, a failing send is logged and recorded with a null reply, and nothing escapes; with
        /// a single body a failure reaches the caller. Each list element must be an InputDataSend,
        /// as the foreach casts it.
        /// </summary>
        public virtual void SendRequest()
        {
            this.GetHeader();
            object DataSendBody = this.GetBody();

            if (DataSendBody is IList)
            {
                // Progress counts items: three items give UpdateProgressBar(1,3), (2,3) and (3,3),
                // each before that item is sent.
                this.InitProgressBar((DataSendBody as IList).Count);
                ListResponse = new List<DataSendResult>();

                int i = 0;
                foreach (InputDataSend dataSend in (DataSendBody as IList))
                {
                    i++;
                    this.UpdateProgressBar(i, (DataSendBody as IList).Count);
                    try
                    {
                        this.SendOneRequest(dataSend.DataSend);
                    }
                    catch (Exception e)
                    {
                        LogFactory.Debug($"ApiCall => SendRequest : {this.GetType()} ", e);
                    }
                    // Response is this item's answer, null after a failed send, or the stored logon error.
                    ListResponse.Add(new DataSendResult(dataSend, this.Response));
                }
            }
            else
            {
                // A single request uses the default range of 100.
                this.InitProgressBar(100);
                this.SendOneRequest(DataSendBody);
            }
        }

        /// <summary>
        /// The progress hooks are empty here; Authentification overrides the init and finish ones
        /// to show a form.
        /// </summary>
        protected virtual void InitProgressBar(int nbItems = 100)
        { }

        protected virtual void UpdateProgressBar(int currentIndex, int nbItems)
        { }

        protected virtual void FinishProgressBar()
        { }

        /// <summary>
        /// Closes any progress form, then releases the client and the request it holds last.
        /// </summary>
        public void Dispose()
        {
            if (this.FormProgress != null)
            {
                this.FormProgress.CloseProgress();
            }
            if (this.client != null)
            {
                this.client.Dispose();
            }
            if (this.Request != null)
            {
                this.Request.Dispose();
            }
        }
    }

    /// <summary>
    /// Static facade over one log4net logger, built on first use by GetInstance; each level method
    /// writes only when that level is enabled and passes the exception only when one is given.
    /// </summary>
    public class LogFactory
    {
        private static LogFactory GetInstance()
        {
            if (logFactoryInstance == null)
            {
                logFactoryInstance = new LogFactory();
            }
            return logFactoryInstance;
        }

        public static void Error(string message, System.Exception e = null)
        {
            if (GetInstance().log.IsErrorEnabled)
            {
                if (e != null)
                {
                    GetInstance().log.Error(message, e);
                }
                else
                {
                    GetInstance().log.Error(message);
                }
            }
        }

        public static void Info(string message, System.Exception e = null)
        {
            if (GetInstance().log.IsInfoEnabled)
            {
                if (e != null)
                {
                    GetInstance().log.Info(message, e);
                }
                else
                {
                    GetInstance().log.Info(message);
                }
            }
        }

        public static void Warn(string message, System.Exception e = null)
        {
            if (GetInstance().log.IsWarnEnabled)
            {
                if (e != null)
                {
                    GetInstance().log.Warn(message, e);
                }
                else
                {
                    GetInstance().log.Warn(message);
                }
            }
        }

        public static void Debug(string message, System.Exception e = null)
        {
            if (GetInstance().log.IsDebugEnabled)
            {
                if (e != null)
                {
                    GetInstance().log.Debug(message, e);
                }
                else
                {
                    GetInstance().log.Debug(message);
                }
            }
        }

        public static void Fatal(string message, System.Exception e = null)
        {
            if (GetInstance().log.IsFatalEnabled)
            {
                if (e != null)
                {
                    GetInstance().log.Fatal(message, e);
                }
                else
                {
                    GetInstance().log.Fatal(message);
                }
            }
        }

        /// <summary>
        /// Shuts down the whole log4net repository, closing its appenders, and drops the instance
        /// so the next log call reads the configuration and builds the appender again.
        /// </summary>
        public static void Free()
        {
            if (logFactoryInstance != null)
            {
                logFactoryInstance.log.Logger.Repository.Shutdown();

            }
            logFactoryInstance = null;
        }

        /// <summary>
        /// Order matters: the config file, read relative to the current directory, sets levels and
        /// marks the repository configured; its root appenders are then removed and, only if
        /// configured, replaced by the encrypted file appender below. Without a configured
        /// repository the root is left with no appender.
        /// </summary>
        private LogFactory()
        {
            log = log4net.LogManager.GetLogger(typeof(SeeConnectorCall));
            log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo("./SeeConnector.config"));

            log4net.Repository.Hierarchy.Hierarchy hierarchy = (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository();
            hierarchy.Root.RemoveAllAppenders();

            if (hierarchy.Configured)
            {
                log4net.Layout.PatternLayout patternLayout = new log4net.Layout.PatternLayout();
                patternLayout.ConversionPattern = "                %date [%thread] %-5level %logger - %message%newline";

                patternLayout.ActivateOptions();

                try
                {
                    CryptedFileAppender cryptedFile = new CryptedFileAppender();
                    cryptedFile.AppendToFile = true;
                    // Written under the temp folder and rolled by size at 100MB, keeping up to 10
                    // backups beside a file whose name stays fixed.
                    cryptedFile.File = Path.Combine(Path.GetTempPath(), "Fabrikam\\SeeConnector\\prog.dat");
                    cryptedFile.Layout = patternLayout;
                    cryptedFile.MaxSizeRollBackups = 10;
                    cryptedFile.MaximumFileSize = "100MB";
                    cryptedFile.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Size;
                    cryptedFile.StaticLogFileName = true;
                    cryptedFile.ImmediateFlush = true;
                    // Read once when the factory is built, so a session loaded later reaches the
                    // appender only after Free.
                    cryptedFile.CodeUnique = (SessionManager.GetCurrentSession() != null ?
                        SessionManager.GetCurrentSession().CodeUnique
                        : "");

                    // MinimalLock holds the file only while writing, so other processes can open
                    // it between writes.
                    cryptedFile.LockingModel = new log4net.Appender.FileAppender.MinimalLock();
                    cryptedFile.ActivateOptions();

                    hierarchy.Root.AddAppender(cryptedFile);

                }
                catch (Exception e)
                {
                    // Any failure here, including GetCurrentSession throwing when no session is
                    // loaded, is printed to the console and leaves the root without an appender.
                    System.Console.WriteLine(e.Message);
                }
            }
        }

        private static LogFactory logFactoryInstance;

        private readonly log4net.ILog log;
    }

    internal class TraitementDivers
    {
        /// <summary>
        /// Builds a new XmlSerializer for T on each call and wraps any failure, such as XML not
        /// matching T, as DeserializeXML failed.
        /// </summary>
        public static T DeserializeXML<T>(TextReader xml)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(xml);
            }
            catch (Exception e)
            {
                throw new Exception("DeserializeXML failed", e);
            }
        }
        public static T DeserializeXML<T>(Stream xml)
        {
            return DeserializeXML<T>(new StreamReader(xml));
        }
        /// <summary>
        /// Milliseconds from the 1970 epoch to aValue, parsed with the current culture; neither
        /// side is converted to UTC. A value exactly one day after the epoch gives 86,400,000.
        /// </summary>
        public long GetTimeStamp(string aValue)
        {
            long RetourTicks;
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0);

            // On cherche la diffrence
            RetourTicks = (long)(System.Convert.ToDateTime(aValue) - epoch).TotalMilliseconds;

            return RetourTicks;
        }
        /// <summary>
        /// Any value other than prod gives the preproduction URL.
        /// </summary>
        public string GetUrl(Environnement aProd)
        {
            switch (aProd)
            {
                case Environnement.prod: return this.URLProd;
                case Environnement.preprod: return this.URLPreProd;
                default: return this.URLPreProd;
            }
        }
        /// <summary>
        /// The file URL is appended to the base without its "/rest" segment. The download is
        /// synchronous, so "200" is returned once the file is written; a failed download throws.
        /// </summary>
        public string DownloadMyFile(string aFileUrl, string aFileName, bool aProd)
        {
            Environnement aEnv;
            if (aProd)
                aEnv = Environnement.prod;
            else
                aEnv = Environnement.preprod;

            using (WebClient AClient = new WebClient())
            {
                // Replace removes every /rest in the base, so a base ending in /rest/ ends in /
                // before aFileUrl is appended.
                AClient.DownloadFile(new Uri((this.GetUrl(aEnv).Replace("/rest", "")) + aFileUrl), aFileName);
            }
            return "200";
        }

        // SEE Server; SEECONNECTOR_URL_PREPROD and SEECONNECTOR_URL_PROD point them elsewhere.
        private string URLPreProd = Environment.GetEnvironmentVariable("SEECONNECTOR_URL_PREPROD") ?? "https://internal.hosting-partner.example:9947/rest/";
        private string URLProd = Environment.GetEnvironmentVariable("SEECONNECTOR_URL_PROD") ?? "https://portal.fabrikam.example/rest/";

        public class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding { get { return Encoding.UTF8; } }
        }
    }

    // Récupère les messages d'erreur associés aux codes des différents modèles de retour
    internal class ErrorTranslator
    {
        /// <summary>
        /// Downloads and parses the whole error catalogue on every call, so each message costs one
        /// download. The key joins the full type name and the code: Authentification with code 401
        /// looks up SeeConnector.Authentification:401; if absent, the Generic:9999 entry is
        /// formatted with the code as its first argument.
        /// </summary>
        public static string GetErrorMessage(Type objectType, int errorCode)
        {
            // SEECONNECTOR_ERRORS_URL points the catalogue elsewhere.
            using (WebClient Client = new WebClient())
            using (StreamReader reader = new StreamReader(Client.OpenRead(Environment.GetEnvironmentVariable("SEECONNECTOR_ERRORS_URL") ?? "https://files.fabrikam.example/seeconnector/SEEErrors.xml")))
            {
                SEEErrors seeErrors = TraitementDivers.DeserializeXML<SEEErrors>(reader);
                SEEError<string, string> seeError = seeErrors.GetErrorByCode($"{objectType}:{errorCode}");
                LogFactory.Info($"{objectType}:{errorCode}");
                if (seeError != null)
                {
                    return seeError.value;
                }
                else
                {
                    seeError = seeErrors.GetErrorByCode("Generic:9999");
                    return string.Format(seeError.value, errorCode);
                }

            }
        }
    }

    /// <summary>
    /// These fields are what a session token carries, since SessionManager serializes the object
    /// whole; a default session targets preproduction.
    /// </summary>
    internal class Session
    {
        public string SocieteGUID = "";
        public string AccountSEE = "";
        public string CodeUnique = "";
        public Environnement Env = Environnement.preprod;
        public string TimeStamp = "";

        public Session()
        {
        }

        public Session(string societeGUID, string accountSEE, string codeUnique, bool prod)
        {
            this.SocieteGUID = societeGUID;
            this.AccountSEE = accountSEE;
            this.CodeUnique = codeUnique;

            if (prod)
                this.Env = Environnement.prod;
            else
                this.Env = Environnement.preprod;
            // TimeStamp is the local creation time in the current culture's long date and time
            // forms.
            this.TimeStamp = $"{DateTime.Now.ToLongDateString()} {DateTime.Now.ToLongTimeString()}";

        }
    }

    // Gestion du token d'obtention
    internal static class SessionManager
    {
        /// <summary>
        /// One session for the whole process, shared by every call and replaced by GetTokenSession
        /// or LoadSession.
        /// </summary>
        private static Session session;

        /// <summary>
        /// Makes a new session current and returns it as base64 of its UTF-8 JSON; passing that
        /// string to LoadSession later restores the same fields.
        /// </summary>
        public static string GetTokenSession(
            string societeGUID,
            string accountSEE,
            string CodeUnique,
            bool prod)
        {
            session = new Session(
                societeGUID
                , accountSEE
                , CodeUnique
                , prod
                );

            JavaScriptSerializer ser = new JavaScriptSerializer();

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(ser.Serialize(session)));
        }

        /// <summary>
        /// Decodes base64, then UTF-8 JSON into a Session; bad base64 or JSON throws Invalid token
        /// and keeps the current session, which is assigned only after parsing succeeds.
        /// </summary>
        public static void LoadSession(string sessionToken)
        {
            try
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();
                session = ser.Deserialize<Session>(
                                    Encoding.UTF8.GetString(
                                        Convert.FromBase64String(
                                            sessionToken)
                                        )
                                    );
            }
            catch (Exception e)
            {
                throw new Exception("Invalid token", e);
            }
        }

        /// <summary>
        /// Throws until GetTokenSession or LoadSession has run.
        /// </summary>
        public static Session GetCurrentSession()
        {
            if (session != null)
                return session;
            else
                throw new Exception("Session non allouée");
        }
    }

    // API GENERIC call with authentification
    internal abstract class ApiCallWithAuthentification : ApiCall
    {
        /// <summary>
        /// Null until a logon returns code 2000; while null, SendOneRequest sends nothing.
        /// </summary>
        private string token;
        private string mailReferent;

        protected Authentification MyAuthentification;

        /// <summary>
        /// The base constructor parses the input before the logon, so construction needs a session
        /// and makes a network request; an exception during logon leaves the object unbuilt.
        /// </summary>
        public ApiCallWithAuthentification(string input) : base(input)
        {
            LogFactory.Debug($"ApiCallWithAuthentification : \r\ninputData : {input.Replace("\r\n", "")}");
            this.GetToken();
        }
        /// <summary>
        /// Runs a full Authentification call and reads its XML result back: code 2000 keeps the
        /// token, while any other code is stored in Response as a GenericResponse so Result reports
        /// the refusal.
        /// </summary>
        public void GetToken()
        {
            this.MyAuthentification = new Authentification();
            this.MyAuthentification.SendRequest();

            using (StringReader reader = new StringReader(this.MyAuthentification.Result()))
            {
                try
                {
                    ResultAuthentification result = TraitementDivers.DeserializeXML<ResultAuthentification>(reader);

                    if (result.CodeRetour == 2000)
                    {
                        this.mailReferent = result.EmailReferent;
                        this.token = result.Token;
                    }
                    else
                    {
                        Response = new GenericResponse();
                        (Response as GenericResponse).Code = result.CodeRetour;
                        (Response as GenericResponse).Status = result.Status;
                    }
                }
                catch (InvalidOperationException ex)
                {
                    throw new Exception("ApiCallWithAuthentification failed", ex);
                }
            }
            // Only its configuration is read after the logon: its HTTP objects are released.
            this.MyAuthentification.Dispose();

        }

        /// <summary>
        /// Without a token nothing is sent, and the stored authentication error remains the
        /// response. The token header is set again on every send because PostAsJsonAsync clears
        /// headers after each post, and a GET leaves it in place.
        /// </summary>
        protected override void SendOneRequest(object dataToSend)
        {
            if (this.token != null)
            {
                // Removing first keeps one value: after a GET the header is still present and Add
                // would append a second.
                this.RemoveHeader("X-Auth-Token");
                this.AddHeader("X-Auth-Token", token);
                base.SendOneRequest(dataToSend);
            }
        }
    }


    // Authentification result model
    public class ResultAuthentification : GenericResult
    {
        /// <summary>
        /// Token is the first message entry of a code 2000 reply; EmailReferent is set to the
        /// account CompteSEE.
        /// </summary>
        public string Token { get; set; }
        public string EmailReferent { get; set; }
    }


    // Authentification response model
    public class ResponseAuthentification : GenericResponse
    {
        public string link { get; set; }
        public List<string> message { get; set; }
        public int totalCount { get; set; }
    }

    /// <summary>
    /// Its public fields, under these names, are serialized into the logon message and hashed for
    /// its signature.
    /// </summary>
    internal class DataAuthentification
    {
        public string referentEmailAddress;
        public string internalCode;
        public string idCompany;
        public string date;
        public DataAuthentification(string areferentEmailAdress
            , string aInternalCode
            , string aIdCompagny
            , string aDate)
        {
            this.referentEmailAddress = areferentEmailAdress;
            // Braces are stripped, so {1234} becomes 1234.
            this.internalCode = aInternalCode.Replace("{", "").Replace("}", "");
            this.idCompany = aIdCompagny;
            this.date = aDate;
        }

    }

    /// <summary>
    /// The logon message: the data fields plus signature, which is computed over the data alone.
    /// </summary>
    internal class MessageAuthentification : DataAuthentification
    {
        public string signature;
        public MessageAuthentification(string areferentEmailAdress, string aInternalCode, string aIdCompagny, string aDate)
            : base(areferentEmailAdress, aInternalCode, aIdCompagny, aDate)
        {
        }

    }


    // Authentification appel HTTP/HTTPS
    internal class Authentification : ApiCall
    {
        #region Methodes privées

        /// <summary>
        /// Loaded in the constructor for the session's company and account; the logon headers and
        /// key material all come from it.
        /// </summary>
        public CompanyConfiguration companyConfig;

        /// <summary>
        /// Hashes the JSON of aData with SHA-256 and returns 64 lowercase hex characters, two per
        /// byte, so byte 10 becomes 0a; the same data always gives the same string.
        /// </summary>
        public string EncryptMessage(DataAuthentification aData)
        {
            try
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();
                string stringMessage = ser.Serialize(aData);
                string hashString = string.Empty;

                using (var sha256 = System.Security.Cryptography.SHA256.Create())
                {
                    var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(stringMessage));
                    foreach (var x in hash)
                    {
                        hashString += String.Format("{0:x2}", x);
                    }
                }
                return hashString;
            }
            catch (Exception e)
            {
                throw new Exception("EncryptMessage failed", e);
            }
        }

        /// <summary>
        /// The signature is computed from data, whose JSON has no signature field, and is then set
        /// on the new message.
        /// </summary>
        private MessageAuthentification GetMessage(DataAuthentification data)
        {
            var message = new MessageAuthentification(data.referentEmailAddress, data.internalCode, data.idCompany, data.date);

            message.signature = this.EncryptMessage(data);
            return message;
        }

        /// <summary>
        /// The date is the current UTC time with milliseconds and a trailing Z, so each call yields
        /// a new message and a new signature.
        /// </summary>
        private DataAuthentification GetData()
        {
            DataAuthentification data = new DataAuthentification(companyConfig.CompteSEE
                , companyConfig.CodeInterne
                , companyConfig.IdSocieteSEE
                , System.DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'")
                );
            return data;
        }

        /// <summary>
        /// Builds the X-Auth-Key: the signed message as JSON, encrypted block by block with the
        /// private key, then as one block with the CleSEE key, then base64. On failure the message,
        /// the intermediate bytes and the public key values are logged at debug level before the
        /// exception goes on.
        /// </summary>
        private string GetXAuthKey()
        {
            string Xauth = "";
            byte[] myPrivateSageTextCryptage = new byte[0];
            try
            {
                var data = GetData();
                var message = GetMessage(data);

                JavaScriptSerializer ser = new JavaScriptSerializer();
                Xauth = ser.Serialize(message);

                GestionCryptage aCryptage = new GestionCryptage();


                // Public half from the base64 PublicKeySage, private half through
                // DonneKeyEnPKCS8Private; EncryptWithPrivateKey uses only the private half.
                AsymmetricCipherKeyPair keypair = new AsymmetricCipherKeyPair(Org.BouncyCastle.Security.PublicKeyFactory.CreateKey(Convert.FromBase64String(companyConfig.PublicKeySage))
                    , aCryptage.DonneKeyEnPKCS8Private(companyConfig.PrivateKeySage));


                myPrivateSageTextCryptage = aCryptage.EncryptWithPrivateKey(Xauth, keypair);


                // The whole first-step output goes through one RSA block with the CleSEE key, so
                // it must not exceed that key's modulus length in bytes and, read as a number,
                // must be below the modulus.
                return Convert.ToBase64String(
                    aCryptage.EncryptWithPublicKey(
                        myPrivateSageTextCryptage,
                        companyConfig.CleSEE
                        ));
            }
            catch (Exception e)
            {
                LogFactory.Debug("DataLengthException : XAuthKey = " + Xauth);
                LogFactory.Debug("DataLengthException : myPrivateSageTextCryptage.Length" + myPrivateSageTextCryptage.Length);
                LogFactory.Debug("DataLengthException : myPrivateSageTextCryptage : " + Convert.ToBase64String(myPrivateSageTextCryptage));
                LogFactory.Debug("DataLengthException : PublicKey : " + companyConfig.PublicKeySage);
                LogFactory.Debug("DataLengthException : companyConfig.CleSEE = " + companyConfig.CleSEE);
                LogFactory.Debug("DataLengthException", e);
                throw e;
            }

        }
        #endregion
        #region ApiCall overriding

        /// <summary>
        /// Sets Accept, X-Auth-User and X-Auth-Key on the client; an X-Auth-Key failure is retried,
        /// and each attempt builds a new timestamped message, so the bytes fed to RSA differ.
        /// </summary>
        protected override string GetHeader()
        {
            try
            {
                this.SetContentHeader();
                this.AddHeader("X-Auth-User", companyConfig.CompteSEE);

                string XAuthKey = "";
                bool retry = false;
                int nbAttempts = 0;
                // Each failure increments nbAttempts and retries until it passes 10: the eleventh
                // failure throws, so GetXAuthKey runs at most 11 times.
                do
                {
                    try
                    {
                        XAuthKey = this.GetXAuthKey();
                        retry = false;
                    }
                    catch (Exception e)
                    {
                        nbAttempts++;
                        if (nbAttempts > 10)
                        {
                            throw e;
                        }
                        else
                        {
                            retry = true;
                        }
                    }
                }
                while (retry);

                this.AddHeader("X-Auth-Key", XAuthKey);
            }
            catch (Exception e)
            {
                // Everything thrown above arrives wrapped as GetHeader failed, out of SendRequest
                // and so out of GetToken.
                throw new Exception("GetHeader failed", e);
            }
            return "";
        }
        /// <summary>
        /// The logon has no input, so the empty string from the constructor is not parsed and
        /// inputData stays default.
        /// </summary>
        protected override T TransformInputStringToObject<T>(string inputString)
        {
            return default(T);
        }
        #endregion

        protected override string Method { get; set; } = "logon/authWithCryptedKey";
        protected override TypeHttpRequest TypeRequest { get; } = TypeHttpRequest.Get;
        protected override Type InputType { get; } = typeof(string);
        protected override Type ResponseType { get; set; } = typeof(ResponseAuthentification);
        protected override Type ResultType { get; set; } = typeof(ResultAuthentification);

        /// <summary>
        /// Needs a current session, whose company GUID and account select the configuration loaded.
        /// </summary>
        public Authentification() : base("")
        {
            companyConfig = CompanyManager.LoadCompany(
                SessionManager.GetCurrentSession().SocieteGUID,
                SessionManager.GetCurrentSession().AccountSEE
                );

        }
        /// <summary>
        /// No body, so SendRequest takes the single path and sends one GET.
        /// </summary>
        protected override object GetBody()
        {
            return null;
        }

        // Process result returned by API
        protected override object GetOneObjectResult(object OneResponse)
        {
            return new ResultAuthentification();
        }

        /// <summary>
        /// On code 2000 the token is the first entry of message. Any other code yields the result
        /// with that code and status and no token.
        /// </summary>
        protected override object ProcessObjectResult(object objectResult, object OneResponse)
        {
            ResponseAuthentification response = (ResponseAuthentification)OneResponse;
            ResultAuthentification result = (ResultAuthentification)objectResult;

            if (response != null)
            {
                if (response.Code == 2000)
                {
                    result.CodeRetour = response.Code;
                    // EmailReferent is the account sent as referentEmailAddress in the logon
                    // message.
                    result.EmailReferent = companyConfig.CompteSEE;
                    result.Token = response.message[0];
                    return objectResult;
                }
                result.CodeRetour = response.Code;
                result.Status = response.Status;
                return objectResult;
            }
            return null;
        }

        /// <summary>
        /// A new form is opened on each call, with a range from 0 to nbItems, which is 100 for the
        /// logon.
        /// </summary>
        protected override void InitProgressBar(int nbItems = 100)
        {
            this.FormProgress = new ProgressBarForm();
            this.FormProgress.OpenProgress();
            this.InitProgress(
                "Identification",
                "Récupération des données d'identification",
                0,
                nbItems);
        }

        /// <summary>
        /// Called from Result before it returns: the bar is set to 100 and the form closed; Dispose
        /// closes it again.
        /// </summary>
        protected override void FinishProgressBar()
        {
            this.UpdateProgress(
                "Identification OK",
                "Données d'authentification OK",
                100);
            this.FormProgress.CloseProgress();
        }
    }
}
