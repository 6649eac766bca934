// STAND-IN for the HR platform (and its sign-in) that SeeConnector calls, which is its maker's
// and can't be had here. An HTTP server on 127.0.0.1 that answers each call from what it holds:
// the companies created through it (with their public keys), the employees and leave counters sent
// to it, and, for what the platform's users make (payroll events, employee-file changes,
// subscriptions), a JSON data file it is started with. It has its own RSA 4096 key and serves the
// error catalogue SEEErrors.xml.
// Usage: SeePlatform <port> <data file>   (base address http://127.0.0.1:<port>/rest/)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace SeePlatform
{
    class Company
    {
        public string Id, Name, PublicKey, Account, MergedInto;
    }

    class Employee
    {
        public string IdUser, IdCompany, Email;
        public Dictionary<string, object> Data;
        public List<Dictionary<string, object>> Counters = new List<Dictionary<string, object>>();
    }

    public static class Program
    {
        private static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
        private static readonly List<Company> Companies = new List<Company>();
        private static readonly List<Employee> Employees = new List<Employee>();
        private static readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();
        private static readonly HashSet<Dictionary<string, object>> Closed = new HashSet<Dictionary<string, object>>();
        private static Dictionary<string, object> Data;
        private static AsymmetricCipherKeyPair ServerKey;
        private static string FilesFolder;
        private static int LastId;

        static void Main(string[] args)
        {
            Data = Json.Deserialize<Dictionary<string, object>>(File.ReadAllText(args[1]));
            FilesFolder = Path.Combine(Path.GetTempPath(), "SeePlatform-" + args[0]);
            Directory.CreateDirectory(FilesFolder);
            RsaKeyPairGenerator MyGenerator = new RsaKeyPairGenerator();
            MyGenerator.Init(new KeyGenerationParameters(new SecureRandom(), 4096));
            ServerKey = MyGenerator.GenerateKeyPair();
            HttpListener MyListener = new HttpListener();
            MyListener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            MyListener.Start();
            Console.WriteLine("SeePlatform listening on http://127.0.0.1:" + args[0] + "/rest/");
            while (true)
            {
                HttpListenerContext MyContext = MyListener.GetContext();
                try
                {
                    Serve(MyContext);
                }
                catch (Exception e)
                {
                    Console.WriteLine(MyContext.Request.Url + " => " + e);
                    Reply(MyContext, Answer(5000, 500));
                }
            }
        }

        static void Serve(HttpListenerContext aContext)
        {
            HttpListenerRequest MyRequest = aContext.Request;
            string MyPath = MyRequest.Url.AbsolutePath;
            Console.WriteLine(MyRequest.HttpMethod + " " + MyRequest.Url);
            if (MyPath == "/seeconnector/SEEErrors.xml")
            {
                ReplyFile(aContext, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SEEErrors.xml"));
                return;
            }
            if (MyPath.StartsWith("/files/"))
            {
                ReplyFile(aContext, Path.Combine(FilesFolder, Path.GetFileName(MyPath)));
                return;
            }
            string MyCall = MyPath.StartsWith("/rest/") ? MyPath.Substring(6) : MyPath;
            if (MyCall == "companyUtil/noSession/cny")
            {
                Reply(aContext, CreateCompany(Body(MyRequest)));
                return;
            }
            if (MyCall == "logon/authWithCryptedKey")
            {
                Reply(aContext, Logon(MyRequest.Headers["X-Auth-User"], MyRequest.Headers["X-Auth-Key"]));
                return;
            }
            string MyToken = MyRequest.Headers["X-Auth-Token"];
            if (MyToken == null || !Tokens.ContainsKey(MyToken))
            {
                Reply(aContext, Answer(4010, 401));
                return;
            }
            Company MyCompany = Companies.First(c => c.Id == Tokens[MyToken]);
            Dictionary<string, object> MyFilters = MyRequest.QueryString["filters"] == null ? null : Json.Deserialize<Dictionary<string, object>>(MyRequest.QueryString["filters"]);
            if (MyFilters != null && First(MyFilters, "idCompany") != MyCompany.Id)
            {
                Reply(aContext, Answer(4031, 403));
                return;
            }
            switch (MyCall)
            {
                case "admin/user/userEmail": Reply(aContext, SaveEmployee(MyCompany, Body(MyRequest))); return;
                case "admin/leavevacationright": Reply(aContext, SaveCounter(MyCompany, Body(MyRequest))); return;
                case "payroll/filters":
                case "datauserchanges/filters": Reply(aContext, Filters(MyCompany)); return;
                case "payroll/export/preview": Reply(aContext, Answer(2000, 200, (object)Records("payrollEvents", MyCompany, MyFilters, false).Select(PayrollEvent).ToArray())); return;
                case "payroll/export": Reply(aContext, Export("payroll", Records("payrollEvents", MyCompany, MyFilters, MyRequest.QueryString["closePayroll"] == "true"))); return;
                case "datauserchanges": Reply(aContext, Answer(2000, 200, (object)Records("userChanges", MyCompany, MyFilters, false).Select(UserChange).ToArray())); return;
                case "datauserchanges/export/txt": Reply(aContext, Export("datauserchanges", Records("userChanges", MyCompany, MyFilters, false))); return;
            }
            if (MyCall == "admin/company/" + MyCompany.Id)
            {
                Reply(aContext, Subscriptions(MyCompany));
                return;
            }
            Reply(aContext, Answer(4040, 404));
        }

        static Dictionary<string, object> Answer(int aCode, int aStatus, params object[] aMessage)
        {
            return new Dictionary<string, object> { { "code", aCode }, { "status", aStatus }, { "message", aMessage } };
        }

        static void Reply(HttpListenerContext aContext, Dictionary<string, object> aAnswer)
        {
            byte[] MyBytes = Encoding.UTF8.GetBytes(Json.Serialize(aAnswer));
            aContext.Response.StatusCode = (int)aAnswer["status"];
            aContext.Response.ContentType = "application/json; charset=utf-8";
            aContext.Response.OutputStream.Write(MyBytes, 0, MyBytes.Length);
            aContext.Response.Close();
        }

        static void ReplyFile(HttpListenerContext aContext, string aFile)
        {
            byte[] MyBytes = File.Exists(aFile) ? File.ReadAllBytes(aFile) : new byte[0];
            aContext.Response.StatusCode = File.Exists(aFile) ? 200 : 404;
            aContext.Response.OutputStream.Write(MyBytes, 0, MyBytes.Length);
            aContext.Response.Close();
        }

        /// <summary>
        /// The JSON of the multipart part named jsonData.
        /// </summary>
        static Dictionary<string, object> Body(HttpListenerRequest aRequest)
        {
            string MyBody = new StreamReader(aRequest.InputStream, Encoding.UTF8).ReadToEnd();
            string MyBoundary = "--" + aRequest.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim('"');
            foreach (string MyPart in MyBody.Split(new[] { MyBoundary }, StringSplitOptions.None))
            {
                int MyStart = MyPart.IndexOf("\r\n\r\n");
                if (MyStart > 0 && MyPart.Substring(0, MyStart).Contains("name=jsonData"))
                {
                    return Json.Deserialize<Dictionary<string, object>>(MyPart.Substring(MyStart + 4).TrimEnd('\r', '\n'));
                }
            }
            return new Dictionary<string, object>();
        }

        static string Text(Dictionary<string, object> aObject, string aKey)
        {
            object MyValue;
            return aObject != null && aObject.TryGetValue(aKey, out MyValue) && MyValue != null ? Convert.ToString(MyValue, System.Globalization.CultureInfo.InvariantCulture) : null;
        }

        static string First(Dictionary<string, object> aFilters, string aKey)
        {
            object MyValue;
            while (aFilters.TryGetValue(aKey, out MyValue) && MyValue is System.Collections.ArrayList MyList && MyList.Count > 0)
            {
                if (!(MyList[0] is System.Collections.ArrayList))
                {
                    return Convert.ToString(MyList[0]);
                }
                aFilters = new Dictionary<string, object> { { aKey, MyList[0] } };
            }
            return null;
        }

        /// <summary>
        /// A new company with its public key, or one merged into an existing company, whose
        /// account and keys it shares.
        /// </summary>
        static Dictionary<string, object> CreateCompany(Dictionary<string, object> aBody)
        {
            Company MyCompany = new Company { Id = "C" + (++LastId), Name = Text(aBody, "companyName") };
            if (Text(aBody, "isMerged") == "True")
            {
                Company MyTarget = Companies.FirstOrDefault(c => c.Id == Text(aBody, "companyBillingIdCompany"));
                if (MyTarget == null)
                {
                    return Answer(4004, 404);
                }
                MyCompany.MergedInto = MyTarget.Id;
                MyCompany.Account = MyTarget.Account;
                MyCompany.PublicKey = MyTarget.PublicKey;
            }
            else
            {
                MyCompany.Account = "api." + MyCompany.Id.ToLowerInvariant() + "@platform.localhost";
                MyCompany.PublicKey = Text(aBody, "publicKey");
            }
            if (string.IsNullOrEmpty(MyCompany.Name) || string.IsNullOrEmpty(MyCompany.PublicKey))
            {
                return Answer(4001, 400);
            }
            Companies.Add(MyCompany);
            string MyServerKey = Convert.ToBase64String(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(ServerKey.Public).GetDerEncoded());
            return Answer(2000, 200, new Dictionary<string, object> { { "apiUserEmail", MyCompany.Account }, { "idCnyCreated", MyCompany.Id }, { "publicKeyAzuneed", MyServerKey } });
        }

        /// <summary>
        /// X-Auth-Key is the JSON message raw-RSA encrypted with the company's private key, then
        /// with this server's public key. The message must come from a company of that account,
        /// carry its id and a signature that is the SHA-256 of its four fields.
        /// </summary>
        static Dictionary<string, object> Logon(string aUser, string aKey)
        {
            try
            {
                RsaEngine MyServerEngine = new RsaEngine();
                MyServerEngine.Init(false, ServerKey.Private);
                byte[] MyOuter = Convert.FromBase64String(aKey);
                byte[] MyInner = MyServerEngine.ProcessBlock(MyOuter, 0, MyOuter.Length);
                foreach (Company MyCompany in Companies.Where(c => c.Account == aUser))
                {
                    RsaEngine MyCompanyEngine = new RsaEngine();
                    MyCompanyEngine.Init(false, PublicKeyFactory.CreateKey(Convert.FromBase64String(MyCompany.PublicKey)));
                    Dictionary<string, object> MyMessage;
                    try
                    {
                        MyMessage = Json.Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(MyCompanyEngine.ProcessBlock(MyInner, 0, MyInner.Length)));
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    Dictionary<string, object> MySigned = new Dictionary<string, object>();
                    foreach (string MyField in new[] { "referentEmailAddress", "internalCode", "idCompany", "date" })
                    {
                        MySigned[MyField] = Text(MyMessage, MyField);
                    }
                    Company MyLogged = Companies.FirstOrDefault(c => c.Id == Text(MyMessage, "idCompany") && c.Account == aUser && c.PublicKey == MyCompany.PublicKey);
                    if (MyLogged != null && Text(MyMessage, "referentEmailAddress") == aUser && Text(MyMessage, "signature") == Sha256(Json.Serialize(MySigned)))
                    {
                        string MyToken = Guid.NewGuid().ToString("N");
                        Tokens[MyToken] = MyLogged.Id;
                        return Answer(2000, 200, MyToken);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("logon refused: " + e.Message);
            }
            return Answer(4030, 403);
        }

        static string Sha256(string aText)
        {
            using (SHA256 MySha = SHA256.Create())
            {
                return string.Concat(MySha.ComputeHash(Encoding.UTF8.GetBytes(aText)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// Creates or updates an employee of the company (found by its id, else its e-mail); an
        /// employee with no e-mail is refused.
        /// </summary>
        static Dictionary<string, object> SaveEmployee(Company aCompany, Dictionary<string, object> aBody)
        {
            Dictionary<string, object> MyId = aBody.ContainsKey("id") ? aBody["id"] as Dictionary<string, object> : null;
            string MyEmail = Text(aBody, "userEmail");
            if (string.IsNullOrEmpty(MyEmail))
            {
                return Answer(4002, 400);
            }
            if (Text(MyId, "idCompany") != aCompany.Id)
            {
                return Answer(4031, 403);
            }
            Employee MyEmployee = Employees.FirstOrDefault(e => e.IdCompany == aCompany.Id && e.IdUser == Text(MyId, "idUser"))
                ?? Employees.FirstOrDefault(e => e.IdCompany == aCompany.Id && e.Email == MyEmail);
            if (MyEmployee == null)
            {
                MyEmployee = new Employee { IdUser = "U" + (++LastId), IdCompany = aCompany.Id };
                Employees.Add(MyEmployee);
            }
            MyEmployee.Email = MyEmail;
            MyEmployee.Data = aBody;
            return Answer(2000, 200, new Dictionary<string, object> { { "userEmail", MyEmail } }, new Dictionary<string, object> { { "idUser", MyEmployee.IdUser } });
        }

        /// <summary>
        /// Stores a leave counter for an employee of the company, replacing the one of the same
        /// period and type.
        /// </summary>
        static Dictionary<string, object> SaveCounter(Company aCompany, Dictionary<string, object> aBody)
        {
            Dictionary<string, object> MyId = aBody.ContainsKey("id") ? aBody["id"] as Dictionary<string, object> : null;
            Employee MyEmployee = Employees.FirstOrDefault(e => e.IdCompany == aCompany.Id && e.IdCompany == Text(MyId, "idCompany") && e.IdUser == Text(MyId, "idUser"));
            if (MyEmployee == null)
            {
                return Answer(4003, 404);
            }
            MyEmployee.Counters.RemoveAll(c => Text(c, "idPeriod") == Text(MyId, "idPeriod") && Text(c, "leaveVacationTypeLabel") == Text(aBody, "leaveVacationTypeLabel"));
            aBody["idPeriod"] = Text(MyId, "idPeriod");
            MyEmployee.Counters.Add(aBody);
            return Answer(2000, 200);
        }

        /// <summary>
        /// The "PRH" filter lists the company and the companies merged into it, one organisation
        /// each.
        /// </summary>
        static Dictionary<string, object> Filters(Company aCompany)
        {
            object[] MyItems = Companies.Where(c => c.Id == aCompany.Id || c.MergedInto == aCompany.Id)
                .Select(c => (object)new Dictionary<string, object> { { "detail", c.Name }, { "id", "ORG-" + c.Id }, { "filterType", "PRH" } }).ToArray();
            return Answer(2000, 200, (object)new object[] { new Dictionary<string, object> { { "filterLabel", "PRH" }, { "filterType", "PRH" }, { "filterItems", MyItems } } });
        }

        /// <summary>
        /// The records of the data file for the organisation in the filters, dated within its
        /// period and not yet closed; aClose closes them.
        /// </summary>
        static List<Dictionary<string, object>> Records(string aKind, Company aCompany, Dictionary<string, object> aFilters, bool aClose)
        {
            string MyOrganisation = First(aFilters, "idCompanyOrganization");
            Company MyTarget = Companies.FirstOrDefault(c => "ORG-" + c.Id == MyOrganisation && (c.Id == aCompany.Id || c.MergedInto == aCompany.Id));
            DateTime MyFrom = DateTime.Parse(First(aFilters, "fromDate"), System.Globalization.CultureInfo.InvariantCulture);
            DateTime MyTo = DateTime.Parse(First(aFilters, "toDate"), System.Globalization.CultureInfo.InvariantCulture);
            string MyStatus = First(aFilters, "status");
            List<Dictionary<string, object>> MyRecords = ((System.Collections.ArrayList)Data[aKind]).Cast<Dictionary<string, object>>()
                .Where(r => MyTarget != null && Text(r, "company") == MyTarget.Name && !Closed.Contains(r)
                    && (MyStatus == null || Text(r, "status") == MyStatus)
                    && DateTime.Parse(Text(r, "date"), System.Globalization.CultureInfo.InvariantCulture) >= MyFrom
                    && DateTime.Parse(Text(r, "date"), System.Globalization.CultureInfo.InvariantCulture) <= MyTo).ToList();
            if (aClose)
            {
                MyRecords.ForEach(r => Closed.Add(r));
            }
            return MyRecords;
        }

        static string IdUser(Dictionary<string, object> aRecord)
        {
            return Employees.FirstOrDefault(e => e.Email == Text(aRecord, "userEmail"))?.IdUser;
        }

        static object PayrollEvent(Dictionary<string, object> aRecord)
        {
            return new Dictionary<string, object>
            {
                { "userDetail", Text(aRecord, "userDetail") }, { "shortDetail", Text(aRecord, "shortDetail") }, { "startDate", Text(aRecord, "date") },
                { "id", new Dictionary<string, object> { { "idUser", IdUser(aRecord) } } }
            };
        }

        static object UserChange(Dictionary<string, object> aRecord)
        {
            return new Dictionary<string, object>
            {
                { "ownerName", Text(aRecord, "ownerName") }, { "tagLabel", Text(aRecord, "tagLabel") }, { "oldValueToDescr", Text(aRecord, "oldValueToDescr") },
                { "newValueToDescr", Text(aRecord, "newValueToDescr") }, { "idUser", IdUser(aRecord) }
            };
        }

        /// <summary>
        /// Writes the records, one a line, into a file it serves, and answers its path.
        /// </summary>
        static Dictionary<string, object> Export(string aKind, List<Dictionary<string, object>> aRecords)
        {
            string MyName = aKind + "-" + (++LastId) + ".txt";
            File.WriteAllLines(Path.Combine(FilesFolder, MyName), aRecords.Select(r => string.Join(";", r.Values.Select(Convert.ToString))), new UTF8Encoding(false));
            return Answer(2000, 200, "files/" + MyName);
        }

        static Dictionary<string, object> Subscriptions(Company aCompany)
        {
            Dictionary<string, object> MyProducts = ((Dictionary<string, object>)Data["subscriptions"]).TryGetValue(aCompany.Name, out object MyValue)
                ? (Dictionary<string, object>)MyValue : new Dictionary<string, object>();
            object[] MySubscriptions = MyProducts.Select(p => (object)new Dictionary<string, object>
            {
                { "id", new Dictionary<string, object> { { "idCompany", aCompany.Id }, { "idProduct", p.Key } } }, { "isActive", p.Value }
            }).ToArray();
            return Answer(2000, 200, new Dictionary<string, object> { { "idCompany", aCompany.Id }, { "cnyName", aCompany.Name }, { "companyProductSubscription", MySubscriptions } });
        }
    }
}
