/*
 * Exposes static entry points for an unmanaged caller, with strings marshalled as BSTR. Most
 * entries follow the same order: load the session from the token, create one request object in a
 * using block, and run its setup call if it has one. They then call SendRequest and read Result
 * into the out value. Exceptions are logged as fatal and turned into an empty string, except in
 * SynchronisationListSalarie, which returns null. Every entry except GetTokenSession frees the
 * logger in finally.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SeeConnector
{
    public class SeeConnectorCall
    {
        public static void GetTokenSession([MarshalAs(UnmanagedType.BStr)] string societyGUID, [MarshalAs(UnmanagedType.BStr)] string accountSEE, [MarshalAs(UnmanagedType.BStr)] string uniqueCode, bool aProd, [MarshalAs(UnmanagedType.BStr)] out string tokenSession)
        {
            // There is no try block here, so failures propagate to the caller and the logger is
            // not freed.
            tokenSession = SessionManager.GetTokenSession(societyGUID, accountSEE, uniqueCode, aProd);
        }

        public static void CreationCompany([MarshalAs(UnmanagedType.BStr)] string tokenSession, [MarshalAs(UnmanagedType.BStr)] string aInputCompany, [MarshalAs(UnmanagedType.BStr)] out string aValue)
        {
            try
            {
                // The session is loaded first because building the creation body reads the current
                // session's environment.
                SessionManager.LoadSession(tokenSession);

                Company.FormInputCompany MyInputCompany = new Company.FormInputCompany(aInputCompany);
                // A null input means the dialog was cancelled, and the caller then gets an empty
                // string.
                Company.InputCreateCompany MyInputFilterCreateCompany = MyInputCompany.OpenCreationDialog();
                if (MyInputFilterCreateCompany != null)
                {
                    using (Company.CompanyCreation createcompany = new Company.CompanyCreation(MyInputFilterCreateCompany))
                    {
                        createcompany.SendRequest();
                        // SendRequest builds the body and processes the response, and Result
                        // returns the outcome as a string.
                        aValue = createcompany.Result();
                    }
                }
                else
                {
                    aValue = "";
                }

            }
            catch (Exception ex)
            {
                LogFactory.Fatal("CreationCompany failed", ex);

                // An exception anywhere, including in the dialog, yields an empty string, the same
                // answer as a cancel.
                aValue = "";
            }
            finally
            {
                // Free logger
                LogFactory.Free();
            }
        }

        public static void SynchronisationListSalarie([MarshalAs(UnmanagedType.BStr)] string tokenSession, [MarshalAs(UnmanagedType.BStr)] string aSalaries, [MarshalAs(UnmanagedType.BStr)] out string aValue)
        {
            try
            {
                SessionManager.LoadSession(tokenSession);

                using (Salarie.SalarieSynchronisation syncsalarie = new Salarie.SalarieSynchronisation(aSalaries))
                {
                    syncsalarie.SendRequest();
                    aValue = syncsalarie.Result();
                }

            }
            catch (Exception ex)
            {
                LogFactory.Fatal("SynchronisationListSalarie failed", ex);

                // Unlike the other entries, this one reports failure with null, so callers must
                // check for both null and an empty string.
                aValue = null;
            }
            finally
            {
                // Free logger
                LogFactory.Free();
            }
        }

        public static void SynchronisationCompteurSalarie([MarshalAs(UnmanagedType.BStr)] string tokenSession, [MarshalAs(UnmanagedType.BStr)] string aCompteur, [MarshalAs(UnmanagedType.BStr)] out string aValue)
        {
            try
            {
                SessionManager.LoadSession(tokenSession);

                // Same pattern with a counter request; the input string is passed through
                // untouched.
                using (Compteur.CompteurSynchronisation synccompteur = new Compteur.CompteurSynchronisation(aCompteur))
                {
                    synccompteur.SendRequest();
                    aValue = synccompteur.Result();
                }
            }
            catch (Exception ex)
            {
                LogFactory.Fatal("SynchronisationCompteurSalarie failed", ex);

                aValue = "";
            }
            finally
            {
                // Free logger
                LogFactory.Free();
            }
        }

        public static void LectureDesEvenementsSee([MarshalAs(UnmanagedType.BStr)] string tokenSession, [MarshalAs(UnmanagedType.BStr)] string afiltre, [MarshalAs(UnmanagedType.BStr)] out string aValue)
        {
            try
            {
                SessionManager.LoadSession(tokenSession);

                using (Evenements.RecuperationEvenement recuperationevenement = new Evenements.RecuperationEvenement(afiltre))
                {
                    // The setup call must come before SendRequest because it fixes the URL and the
                    // response and result types.
                    recuperationevenement.PreviewEvenement();
                    recuperationevenement.SendRequest();
                    aValue = recuperationevenement.Result();
                }

            }

            catch (Exception ex)
            {
                LogFactory.Fatal("LectureDesEvenementsSee failed", ex);

                aValue = "";
            }
            finally
            {
                // Free logger
                LogFactory.Free();
            }
        }

        public static void MarqueEtRecuperationFichier([MarshalAs(UnmanagedType.BStr)] string tokenSession, [MarshalAs(UnmanagedType.BStr)] string afiltre, [MarshalAs(UnmanagedType.BStr)] out string aValue)
        {
            try
            {
                SessionManager.LoadSession(tokenSession);

                using (Evenements.RecuperationEvenement recuperationevenement = new Evenements.RecuperationEvenement(afiltre))
                {
                    // In marking mode, the URL gains closePayroll=true and preview=false, and the
                    // result carries the export file path.
                    recuperationevenement.MarqueEtRecuperationFichier();
                    recuperationevenement.SendRequest();
                    aValue = recuperationevenement.Result();
                }
            }
            catch (Exception ex)
            {
                LogFactory.Fatal("MarqueEtRecuperationFichier failed", ex);

                aValue = "";
            }
            finally
            {
                // Free logger
                LogFactory.Free();
            }
        }

        public static void LectureDesDossiersSalariesSee([MarshalAs(UnmanagedType.BStr)] string tokenSession, [MarshalAs(UnmanagedType.BStr)] string afiltre, [MarshalAs(UnmanagedType.BStr)] out string aValue)
        {
            try
            {
                SessionManager.LoadSession(tokenSession);

                using (DossiersSalaries.RecuperationDossierSalarie recuperationdossier = new DossiersSalaries.RecuperationDossierSalarie(afiltre))
                {
                    // The request object is the same as in the next entry; only the setup call
                    // chosen before SendRequest differs.
                    recuperationdossier.PreviewDossierSalarie();
                    recuperationdossier.SendRequest();
                    aValue = recuperationdossier.Result();
                }

            }

            catch (Exception ex)
            {
                LogFactory.Fatal("LectureDesDossierSalarieSee failed", ex);

                aValue = "";
            }
            finally
            {
                // Free logger
                LogFactory.Free();
            }
        }

        public static void RecuperationDesFichiersDossiersSalariesSee([MarshalAs(UnmanagedType.BStr)] string tokenSession, [MarshalAs(UnmanagedType.BStr)] string afiltre, [MarshalAs(UnmanagedType.BStr)] out string aValue)
        {
            try
            {
                SessionManager.LoadSession(tokenSession);

                using (DossiersSalaries.RecuperationDossierSalarie recuperationdossier = new DossiersSalaries.RecuperationDossierSalarie(afiltre))
                {
                    // This is the fetch mode of the same class, and its setup must also run before
                    // SendRequest.
                    recuperationdossier.RecuperationFichierDossierSalarie();
                    recuperationdossier.SendRequest();
                    aValue = recuperationdossier.Result();
                }

            }

            catch (Exception ex)
            {
                LogFactory.Fatal("LectureDesDossierSalarieSee failed", ex);

                aValue = "";
            }
            finally
            {
                // Free logger
                LogFactory.Free();
            }
        }

        public static void DownloadFile([MarshalAs(UnmanagedType.BStr)] string aFileUrl, [MarshalAs(UnmanagedType.BStr)] string aFileName, bool aProd)
        {
            try
            {
                LogFactory.Debug("DownloadFile => Call DownloadMyFile()", null);
                TraitementDivers MyTraitementDivers = new TraitementDivers();
                // No session token is needed; a failure is only logged, and the caller gets no
                // return value to detect it.
                MyTraitementDivers.DownloadMyFile(aFileUrl, aFileName, aProd);
            }
            catch (Exception ex)
            {
                LogFactory.Fatal("DownloadFile failed", ex);
            }
            finally
            {
                // Free logger
                LogFactory.Free();
            }
        }

        public static void OptionSee([MarshalAs(UnmanagedType.BStr)] string tokenSession, [MarshalAs(UnmanagedType.BStr)] string afiltre, [MarshalAs(UnmanagedType.BStr)] out string aValue)
        {
            try
            {
                SessionManager.LoadSession(tokenSession);

                using (DroitSee.RecuperationDroitSee recuperationdroit = new DroitSee.RecuperationDroitSee(afiltre))
                {
                    // The rights request also needs its setup call before sending.
                    recuperationdroit.RecupereDroitSee();
                    recuperationdroit.SendRequest();
                    aValue = recuperationdroit.Result();
                }

            }

            catch (Exception ex)
            {
                LogFactory.Fatal("Recupération Droit SEE failed", ex);

                aValue = "";
            }
            finally
            {
                // Free logger
                LogFactory.Free();
            }
        }
    }
}
