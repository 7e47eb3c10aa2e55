/*
 * Exposes the JSONMatomo singleton to native callers as a flat set of stdcall exports, each one a
 * static wrapper that forwards to JSONMatomo.Instance and turns the outcome into an integer
 * status. The exports cover four groups: service state queries and start, pause, continue, stop
 * and restart commands; getters and setters for the JSON folder, file, extension, zip, encryption
 * and trace flags; JSON export, dump and retrieval; and request-building calls that open a
 * request, add titles and commands, and close it. No state is kept here: every effect lands in the
 * shared singleton, so settings and request content carry over from one export call to the next.
 * Each wrapper catches any exception, writes the export's name and the message to the debug output
 * and returns a failure status, so no managed exception crosses into the native caller.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace QuabeTec
{
    /// <summary>
    /// Status convention for the exports: 0 means success and -1 means failure or a caught
    /// exception, except for DLLMatomoC_GetFichierJSONMatomo and
    /// DLLMatomoC_GetDossierFichierJSONMatomo, which return 1 or 0 for whether a file exists.
    /// Strings cross as BSTR. For out strings, the interop marshaller allocates the BSTR and the
    /// native caller owns it and must free it, for example with SysFreeString. Booleans marked
    /// UnmanagedType.Bool cross as a 4-byte Win32 BOOL, where any nonzero value reads as true.
    /// </summary>
    public static class DLLMatomoC
    {
        #region fonctions exportees en C
        /// <summary>
        /// Reports whether the singleton's service is ready. A false answer and an exception both
        /// leave the status at -1, so the native caller cannot tell "not ready" from "failed to
        /// ask"; only a true answer from IsServicePret gives 0.
        /// </summary>
        [DllExport("DLLMatomoC_IsServicePret", CallingConvention.StdCall)]
        public static int DLLMatomoC_IsServicePret()
        {
            // Every export starts from the failure value, so any path that does not explicitly set
            // success, including the catch block, returns -1.
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.IsServicePret())
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                // GetCurrentMethod returns this export's own MethodBase, so the log line reads,
                // for example, "DLLMatomoC_IsServicePret -- <message>". Debug.WriteLine is
                // conditional on the DEBUG symbol, so in builds without it the exception is
                // swallowed with no trace at all.
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Passes the site identifier to the singleton's configuration. A null BSTR from the caller
        /// arrives here as a null string and is handed on unchanged; whether that counts as success
        /// is decided entirely by SetConfig's boolean result.
        /// </summary>
        [DllExport("DLLMatomoC_SetConfig", CallingConvention.StdCall)]
        public static int DLLMatomoC_SetConfig([MarshalAs(UnmanagedType.BStr)] string idSite) // id du site, pour la configuration
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.SetConfig(idSite))
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Returns the configured site identifier through an out BSTR. The status is 0 only for a
        /// non-empty value. A null or empty result gives -1 while the out parameter still carries
        /// that value, and a null string marshals back as a null BSTR pointer.
        /// </summary>
        [DllExport("DLLMatomoC_GetConfig", CallingConvention.StdCall)]
        public static int DLLMatomoC_GetConfig([MarshalAs(UnmanagedType.BStr)] out string idSite)
        {
            int resultat = -1;

            try
            {
                // The out parameter is assigned first so that the emptiness test below checks
                // exactly what the caller will receive.
                idSite = JSONMatomo.Instance.GetConfig();
                if (!String.IsNullOrEmpty(idSite))
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                // C# requires an out parameter to be assigned on every path. If GetConfig throws,
                // it was never set, so the catch block gives the caller an empty string instead.
                idSite = string.Empty;

                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }
        
        /// <summary>
        /// Forwards to ClearJSON and maps its true result to 0 and false or an exception to -1. The
        /// effect on the JSON content lives in the singleton, so later export and request calls see
        /// the result.
        /// </summary>
        [DllExport("DLLMatomoC_ClearJSON", CallingConvention.StdCall)]
        public static int DLLMatomoC_ClearJSON()
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.ClearJSON())
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }
        

        /// <summary>
        /// Forwards to ExportJSON with no arguments; where the output goes is decided by the
        /// singleton's own folder, file and flag settings, set through the Set exports further
        /// down.
        /// </summary>
        [DllExport("DLLMatomoC_ExportJSON", CallingConvention.StdCall)]
        public static int DLLMatomoC_ExportJSON()
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.ExportJSON())
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Same wrapper shape as DLLMatomoC_ExportJSON but calls ExportJSONTemp. Like the other
        /// boolean forwards, a false return and an exception both give -1.
        /// </summary>
        [DllExport("DLLMatomoC_ExportJSONTemp", CallingConvention.StdCall)]
        public static int DLLMatomoC_ExportJSONTemp()
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.ExportJSONTemp())
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Forwards to ExportAllJSONTemp, taking no arguments and returning 0 only when that call
        /// reports true.
        /// </summary>
        [DllExport("DLLMatomoC_ExportAllJSONTemp", CallingConvention.StdCall)]
        public static int DLLMatomoC_ExportAllJSONTemp()
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.ExportAllJSONTemp())
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Forwards to DumpJSON, mapping true to 0. The dump's target and format are entirely up to
        /// the singleton.
        /// </summary>
        [DllExport("DLLMatomoC_DumpJSON", CallingConvention.StdCall)]
        public static int DLLMatomoC_DumpJSON()
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.DumpJSON())
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Exports the JSON to the file named by the caller. The BSTR arrives as a managed string
        /// and goes to ExportJSONFichier unchanged, including null or empty values; only a true
        /// result gives 0.
        /// </summary>
        [DllExport("DLLMatomoC_ExportJSONFichier", CallingConvention.StdCall)]
        public static int DLLMatomoC_ExportJSONFichier([MarshalAs(UnmanagedType.BStr)] string nomFichierJSON)
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.ExportJSONFichier(nomFichierJSON))
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Reads JSON text from the named file and returns it through chaineJSON. Unlike the
        /// boolean forwards, success here means only "no exception": an empty or null string from
        /// GetJSONFromFichier still gives 0.
        /// </summary>
        [DllExport("DLLMatomoC_GetJSONFromFichier", CallingConvention.StdCall)]
        public static int DLLMatomoC_GetJSONFromFichier([MarshalAs(UnmanagedType.BStr)] string nomFichierJSON, [MarshalAs(UnmanagedType.BStr)] out string chaineJSON)
        {
            int resultat = -1;

            try
            {
                chaineJSON = JSONMatomo.Instance.GetJSONFromFichier(nomFichierJSON);
                resultat = 0;
            }
            catch (Exception e)
            {
                // On failure the status is -1 and chaineJSON is not empty. It holds the French
                // prefix followed by the exception message, for example "Erreur dans l'obtention
                // du JSON " plus the file error. The caller must check the status before treating
                // the string as JSON.
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                // pas d'exception renvoyee je decode la chaine JSON a posteriori
                chaineJSON = "Erreur dans l'obtention du JSON " + e.Message;
            }

            return resultat;
        }

        /// <summary>
        /// Returns the last JSON the singleton recorded as sent. A null or empty result still gives
        /// 0, because only an exception changes the status.
        /// </summary>
        [DllExport("DLLMatomoC_GetDernierJSONEnvoye", CallingConvention.StdCall)]
        public static int DLLMatomoC_GetDernierJSONEnvoye([MarshalAs(UnmanagedType.BStr)] out string chaineJSON)
        {
            int resultat = -1;

            try
            {
                chaineJSON = JSONMatomo.Instance.GetDernierJSONEnvoye();
                resultat = 0;
            }
            catch (Exception e)
            {
                // As in DLLMatomoC_GetJSONFromFichier, the error text goes into the out string
                // rather than an empty value, so a -1 status must be checked before the string is
                // parsed.
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                // pas d'exception renvoyee je decode la chaine JSON a posteriori
                chaineJSON = "Erreur dans l'obtention du dernier JSON : " + e.Message;
            }

            return resultat;
        }

        /// <summary>
        /// Returns the name of the last JSON file the singleton recorded as sent. The status is 0
        /// whenever the getter returns without throwing, whatever the string holds.
        /// </summary>
        [DllExport("DLLMatomoC_GetDernierFichierJSONEnvoye", CallingConvention.StdCall)]
        public static int DLLMatomoC_GetDernierFichierJSONEnvoye([MarshalAs(UnmanagedType.BStr)] out string fichierJSON)
        {
            int resultat = -1;

            try
            {
                fichierJSON = JSONMatomo.Instance.GetDernierFichierJSONEnvoye();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                // The failure text ends with the exception message, so a caller that ignores the
                // -1 status would take this sentence for a file name.
                fichierJSON = "Erreur dans l'obtention du nom du fichier JSON : " + e.Message;
            }

            return resultat;
        }

        /// <summary>
        /// Returns the JSON currently held by the singleton, following the same pattern as the
        /// other JSON string getters: 0 on any normal return, and -1 with an error sentence in
        /// chaineJSON on an exception.
        /// </summary>
        [DllExport("DLLMatomoC_GetJSONCourant", CallingConvention.StdCall)]
        public static int DLLMatomoC_GetJSONCourant([MarshalAs(UnmanagedType.BStr)] out string chaineJSON)
        {
            int resultat = -1;

            try
            {
                chaineJSON = JSONMatomo.Instance.GetJSONCourant();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                // pas d'exception renvoyee je decode la chaine JSON a posteriori
                chaineJSON = "Erreur dans l'obtention du JSON " + e.Message;
            }

            return resultat;
        }


        /// <summary>
        /// Opens a request with five caller strings and passes string.Empty for the last two
        /// parameters that AddRequestJSONStart accepts. Calling it is the same as calling
        /// DLLMatomoC_AddRequestJSONStartComplet with two empty strings at the end.
        /// </summary>
        [DllExport("DLLMatomoC_AddRequestJSONStart", CallingConvention.StdCall)]
        public static int DLLMatomoC_AddRequestJSONStart([MarshalAs(UnmanagedType.BStr)] string codeApplication, [MarshalAs(UnmanagedType.BStr)] string codeCle, [MarshalAs(UnmanagedType.BStr)] string versionApplication, [MarshalAs(UnmanagedType.BStr)] string langueAplication, [MarshalAs(UnmanagedType.BStr)] string versionNoyau)
        {
            int resultat = -1;

            try
            {
                // The two trailing empty strings fill the versionThales and materielTopoUtilise
                // positions used by the Complet export.
                if (JSONMatomo.Instance.AddRequestJSONStart(codeApplication, codeCle, versionApplication, langueAplication, versionNoyau, string.Empty,string.Empty))
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// The full form of the start call: all seven caller strings are forwarded in order, so
        /// their positions must match AddRequestJSONStart's signature. Passing them in the wrong
        /// order would put values in the wrong fields with no error.
        /// </summary>
        [DllExport("DLLMatomoC_AddRequestJSONStartComplet", CallingConvention.StdCall)]
        public static int DLLMatomoC_AddRequestJSONStartComplet([MarshalAs(UnmanagedType.BStr)] string codeApplication, [MarshalAs(UnmanagedType.BStr)] string codeCle, [MarshalAs(UnmanagedType.BStr)] string versionApplication, [MarshalAs(UnmanagedType.BStr)] string langueAplication, [MarshalAs(UnmanagedType.BStr)] string versionNoyau, 
            [MarshalAs(UnmanagedType.BStr)] string versionThales, [MarshalAs(UnmanagedType.BStr)] string materielTopoUtilise)
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.AddRequestJSONStart(codeApplication, codeCle, versionApplication, langueAplication, versionNoyau, versionThales, materielTopoUtilise))
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }


        /// <summary>
        /// Closes the current request by calling AddRequestJSONEnd with true. The only difference
        /// from DLLMatomoC_AddRequestJSONEndSansEnvoiJSON is this flag, and what it does inside the
        /// singleton decides how the two exports differ.
        /// </summary>
        [DllExport("DLLMatomoC_AddRequestJSONEnd", CallingConvention.StdCall)]
        public static int DLLMatomoC_AddRequestJSONEnd()
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.AddRequestJSONEnd(true))
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Closes the current request with AddRequestJSONEnd(false). In every other respect it
        /// mirrors DLLMatomoC_AddRequestJSONEnd, including the status mapping.
        /// </summary>
        [DllExport("DLLMatomoC_AddRequestJSONEndSansEnvoiJSON", CallingConvention.StdCall)]
        public static int DLLMatomoC_AddRequestJSONEndSansEnvoiJSON()
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.AddRequestJSONEnd(false))
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Although the export is named for a whole title, it forwards the single string to
        /// AddRequestJSONSetModule, so whatever that method stores is what this export sets.
        /// </summary>
        [DllExport("DLLMatomoC_AddRequestJSONSetTitreEntier", CallingConvention.StdCall)]
        public static int DLLMatomoC_AddRequestJSONSetTitreEntier([MarshalAs(UnmanagedType.BStr)] string titre)
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.AddRequestJSONSetModule(titre))
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Two-part version of the title export: titre and detail are forwarded to
        /// AddRequestJSONSetModuleDetail in that order, and 0 is returned only when it reports
        /// true.
        /// </summary>
        [DllExport("DLLMatomoC_AddRequestJSONSetTitreDetail", CallingConvention.StdCall)]
        public static int DLLMatomoC_AddRequestJSONSetTitreDetail([MarshalAs(UnmanagedType.BStr)] string titre, [MarshalAs(UnmanagedType.BStr)] string detail)
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.AddRequestJSONSetModuleDetail(titre, detail))
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Short form of the command export. It forwards the group and action and fills nomAction
        /// with null and valeurEvenement with 0. For example, ("Fichier", "Ouvrir") becomes
        /// AddRequestJSONCommande("Fichier", "Ouvrir", null, 0).
        /// </summary>
        [DllExport("DLLMatomoC_AddRequestJSONCommandeSimple", CallingConvention.StdCall)]
        public static int DLLMatomoC_AddRequestJSONCommandeSimple([MarshalAs(UnmanagedType.BStr)] string groupeDeCommande, [MarshalAs(UnmanagedType.BStr)] string typeAction)
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.AddRequestJSONCommande(groupeDeCommande, typeAction,null,0))
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Full command export: all four values reach AddRequestJSONCommande unchanged.
        /// valeurEvenement crosses as a plain 32-bit int with no marshalling attribute.
        /// </summary>
        [DllExport("DLLMatomoC_AddRequestJSONCommande", CallingConvention.StdCall)]
        public static int DLLMatomoC_AddRequestJSONCommande([MarshalAs(UnmanagedType.BStr)] string groupeDeCommande, [MarshalAs(UnmanagedType.BStr)] string typeAction, [MarshalAs(UnmanagedType.BStr)] string nomAction, int valeurEvenement)
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.AddRequestJSONCommande(groupeDeCommande, typeAction, nomAction, valeurEvenement))
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Returns the configured JSON extension. The status follows the GetConfig pattern: 0 only
        /// for a non-empty string, -1 for null, empty or an exception, and the catch block
        /// substitutes an empty string.
        /// </summary>
        [DllExport("DLLMatomoC_GetJSONExtension", CallingConvention.StdCall)]
        public static int DLLMatomoC_GetJSONExtension([MarshalAs(UnmanagedType.BStr)] out string extensionJSON)
        {
            int resultat = -1;

            try
            {
                extensionJSON = JSONMatomo.Instance.GetJSONExtension();
                if (!String.IsNullOrEmpty(extensionJSON))
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                extensionJSON = string.Empty;
            }

            return resultat;
        }
        

        /// <summary>
        /// Reads the encryption flag twice, once through GetIsEncryptedJSON and once through the
        /// IsEncryptedJSON property. It returns 0 only when the two agree; the out value is always
        /// the method's result, even when the status is -1.
        /// </summary>
        [DllExport("DLLMatomoC_GetIsEncryptedJSON", CallingConvention.StdCall)]
        public static int DLLMatomoC_GetIsEncryptedJSON([MarshalAs(UnmanagedType.Bool)] out bool isEncrypted)
        {
            int resultat = -1;

            try
            {
                isEncrypted = JSONMatomo.Instance.GetIsEncryptedJSON();
                if (JSONMatomo.Instance.IsEncryptedJSON == isEncrypted)
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                // An out parameter must be set on every path, so a failed read reports false to
                // the caller along with the -1 status.
                isEncrypted = false;
            }

            return resultat;
        }

        /// <summary>
        /// Same double read as the encryption getter, applied to the zip flag: the GetIsZippedJSON
        /// result goes out, and the status is 0 only if it equals the IsZippedJSON property at the
        /// moment of comparison.
        /// </summary>
        [DllExport("DLLMatomoC_GetIsZippedJSON", CallingConvention.StdCall)]
        public static int DLLMatomoC_GetIsZippedJSON([MarshalAs(UnmanagedType.Bool)] out bool isZipped)
        {
            int resultat = -1;

            try
            {
                isZipped = JSONMatomo.Instance.GetIsZippedJSON();
                if (JSONMatomo.Instance.IsZippedJSON == isZipped)
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                isZipped = false;
            }

            return resultat;
        }

        /// <summary>
        /// Returns the JSON folder and checks it against the DossierJSONMatomo property with string
        /// ==, which compares values ordinally. Two nulls compare equal, so a null folder from both
        /// sources still gives 0.
        /// </summary>
        [DllExport("DLLMatomoC_GetDossierJSONMatomo", CallingConvention.StdCall)]
        public static int DLLMatomoC_GetDossierJSONMatomo([MarshalAs(UnmanagedType.BStr)] out string nomDossierJSON)
        {
            int resultat = -1;

            try
            {
                nomDossierJSON = JSONMatomo.Instance.GetDossierJSONMatomo();
                if (JSONMatomo.Instance.DossierJSONMatomo == nomDossierJSON)
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                nomDossierJSON = string.Empty;
            }

            return resultat;
        }

        /// <summary>
        /// This getter and DLLMatomoC_GetDossierFichierJSONMatomo use their own status scale: 1
        /// when the returned path names an existing file, 0 when it does not, and -1 only on an
        /// exception. A caller testing for 0 as success would read "file present" as failure.
        /// </summary>
        [DllExport("DLLMatomoC_GetFichierJSONMatomo", CallingConvention.StdCall)]
        public static int DLLMatomoC_GetFichierJSONMatomo([MarshalAs(UnmanagedType.BStr)] out string nomFichierJSON)
        {
            int resultat = -1;

            try
            {
                nomFichierJSON = JSONMatomo.Instance.GetFichierJSONMatomo();
                // File.Exists returns false instead of throwing for a null, empty or malformed
                // path and for a path that names a directory, so those cases all give 0 rather
                // than -1.
                if (File.Exists(nomFichierJSON))
                {
                    resultat = 1;
                }
                else
                    resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                nomFichierJSON = string.Empty;
            }

            return resultat;
        }

        /// <summary>
        /// Uses the same 1/0/-1 scale as DLLMatomoC_GetFichierJSONMatomo. Because the check is
        /// File.Exists, a returned path that names an existing directory still yields 0.
        /// </summary>
        [DllExport("DLLMatomoC_GetDossierFichierJSONMatomo", CallingConvention.StdCall)]
        public static int DLLMatomoC_GetDossierFichierJSONMatomo([MarshalAs(UnmanagedType.BStr)] out string nomDossierFichierJSON)
        {
            int resultat = -1;

            try
            {
                nomDossierFichierJSON = JSONMatomo.Instance.GetDossierFichierJSONMatomo();
                if (File.Exists(nomDossierFichierJSON))
                {
                    resultat = 1;
                }
                else
                    resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                nomDossierFichierJSON = string.Empty;
            }

            return resultat;
        }
        
        /// <summary>
        /// Returns the executable folder and applies the same read-back check as the JSON folder
        /// getter. The status is 0 only when GetDossierExecutable and the DossierExecutable
        /// property give equal strings.
        /// </summary>
        [DllExport("DLLMatomoC_GetDossierExecutable", CallingConvention.StdCall)]
        public static int DLLMatomoC_GetDossierExecutable([MarshalAs(UnmanagedType.BStr)] out string nomDossierExecutable)
        {
            int resultat = -1;

            try
            {
                nomDossierExecutable = JSONMatomo.Instance.GetDossierExecutable();
                if (JSONMatomo.Instance.DossierExecutable == nomDossierExecutable)
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                nomDossierExecutable = string.Empty;
            }

            return resultat;
        }

        /// <summary>
        /// Reads the trace flag. The status is 0 whenever GetIsTraceInfo returns normally; unlike
        /// the encryption and zip getters, there is no comparison against a property.
        /// </summary>
        [DllExport("DLLMatomoC_GetIsTraceInfo", CallingConvention.StdCall)]
        public static int DLLMatomoC_GetIsTraceInfo([MarshalAs(UnmanagedType.Bool)] out bool isTrace)
        {
            int resultat = -1;

            try
            {
                isTrace=JSONMatomo.Instance.GetIsTraceInfo();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                isTrace = false;
            }

            return resultat;
        }

        /// <summary>
        /// Reads the flag for deleting earlier temp files. The status is 0 whenever the getter does
        /// not throw.
        /// </summary>
        [DllExport("DLLMatomoC_GetIsSuppressionTempPrecedent", CallingConvention.StdCall)]
        public static int DLLMatomoC_GetIsSuppressionTempPrecedent([MarshalAs(UnmanagedType.Bool)]out bool isSuppression)
        {
            int resultat = -1;

            try
            {
                isSuppression = JSONMatomo.Instance.GetIsSuppressionTempPrecedent();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                // The failure fallback here is true, while the other boolean getters in this class
                // fall back to false. A caller that ignores the -1 status would therefore see this
                // flag as on.
                isSuppression = true;
            }

            return resultat;
        }
        

        /// <summary>
        /// Every Set export follows the same pattern: call the setter, then read the matching
        /// property back. The status is 0 only if the stored value equals the argument exactly. If
        /// the stored value differs in any way, for example in case, the export returns -1 even
        /// though the setter ran without error.
        /// </summary>
        [DllExport("DLLMatomoC_SetJSONExtension", CallingConvention.StdCall)]
        public static int DLLMatomoC_SetJSONExtension([MarshalAs(UnmanagedType.BStr)] string extensionJSON)
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.SetJSONExtension(extensionJSON);
                if (JSONMatomo.Instance.JSONExtension == extensionJSON)
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Sets the encryption flag and confirms it through the IsEncryptedJSON property. A
        /// caller's BOOL of any nonzero value arrives as true before the comparison.
        /// </summary>
        [DllExport("DLLMatomoC_SetIsEncryptedJSON", CallingConvention.StdCall)]
        public static int DLLMatomoC_SetIsEncryptedJSON([MarshalAs(UnmanagedType.Bool)] bool isEncrypted)
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.SetIsEncryptedJSON(isEncrypted);
                if (JSONMatomo.Instance.IsEncryptedJSON == isEncrypted)
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Sets the zip flag through SetIsZippedJSON and reports 0 only when IsZippedJSON then
        /// matches. This is the checked counterpart of the DoSetIsZippedJSONOn and
        /// DoSetIsZippedJSONOff exports, which skip the read-back.
        /// </summary>
        [DllExport("DLLMatomoC_SetIsZippedJSON", CallingConvention.StdCall)]
        public static int DLLMatomoC_SetIsZippedJSON([MarshalAs(UnmanagedType.Bool)] bool isZipped)
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.SetIsZippedJSON(isZipped);
                if (JSONMatomo.Instance.IsZippedJSON == isZipped)
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Sets the JSON folder and confirms it by ordinal string comparison with
        /// DossierJSONMatomo. A null BSTR gives a null argument, which counts as confirmed only if
        /// the property also reads null.
        /// </summary>
        [DllExport("DLLMatomoC_SetDossierJSONMatomo", CallingConvention.StdCall)]
        public static int DLLMatomoC_SetDossierJSONMatomo([MarshalAs(UnmanagedType.BStr)] string nomDossierJSON)
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.SetDossierJSONMatomo(nomDossierJSON);
                if (JSONMatomo.Instance.DossierJSONMatomo == nomDossierJSON)
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Sets the JSON file name and confirms it against FichierJSONMatomo. Whether the file
        /// exists is not checked here; DLLMatomoC_GetFichierJSONMatomo reports that.
        /// </summary>
        [DllExport("DLLMatomoC_SetFichierJSONMatomo", CallingConvention.StdCall)]
        public static int DLLMatomoC_SetFichierJSONMatomo([MarshalAs(UnmanagedType.BStr)] string nomFichierJSON)
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.SetFichierJSONMatomo(nomFichierJSON);
                if (JSONMatomo.Instance.FichierJSONMatomo == nomFichierJSON)
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Sets the executable folder and returns 0 only when the DossierExecutable property reads
        /// back the same string.
        /// </summary>
        [DllExport("DLLMatomoC_SetDossierExecutable", CallingConvention.StdCall)]
        public static int DLLMatomoC_SetDossierExecutable([MarshalAs(UnmanagedType.BStr)] string nomDossierExecutable)
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.SetDossierExecutable(nomDossierExecutable);
                if (JSONMatomo.Instance.DossierExecutable == nomDossierExecutable)
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Sets the trace flag with read-back confirmation against IsTraceInfo, unlike
        /// DoSetIsTraceInfoOn and DoSetIsTraceInfoOff, which report only that no exception
        /// occurred.
        /// </summary>
        [DllExport("DLLMatomoC_SetIsTraceInfo", CallingConvention.StdCall)]
        public static int DLLMatomoC_SetIsTraceInfo([MarshalAs(UnmanagedType.Bool)] bool isTrace)
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.SetIsTraceInfo(isTrace);
                if (JSONMatomo.Instance.IsTraceInfo == isTrace)
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Sets the flag for deleting earlier temp files and confirms it against
        /// IsSuppressionTempPrecedent. A mismatch after the call gives -1.
        /// </summary>
        [DllExport("DLLMatomoC_SetIsSuppressionTempPrecedent", CallingConvention.StdCall)]
        public static int DLLMatomoC_SetIsSuppressionTempPrecedent([MarshalAs(UnmanagedType.Bool)] bool isSuppression)
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.SetIsSuppressionTempPrecedent(isSuppression);
                if (JSONMatomo.Instance.IsSuppressionTempPrecedent == isSuppression)
                {
                    resultat = 0;
                }
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        
        /// <summary>
        /// Asks the singleton whether its service can be created. The status is 0 whenever
        /// IsCreateService returns, whether true or false, and -1 with isCreate false only on an
        /// exception.
        /// </summary>
        [DllExport("DLLMatomoC_IsCreateService", CallingConvention.StdCall)]
        public static int DLLMatomoC_IsCreateService([MarshalAs(UnmanagedType.Bool)] out bool isCreate)
        {
            int resultat = -1;

            try
            {
                isCreate = JSONMatomo.Instance.IsCreateService();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                isCreate = false;
            }

            return resultat;
        }

        /// <summary>
        /// Returns the service path. As with the other string getters that test emptiness, a null
        /// or empty path gives -1 even though no exception occurred.
        /// </summary>
        [DllExport("DLLMatomoC_GetServicePath", CallingConvention.StdCall)]
        public static int DLLMatomoC_GetServicePath([MarshalAs(UnmanagedType.BStr)] out string servicePath)
        {
            int resultat = -1;

            try
            {
                servicePath = JSONMatomo.Instance.GetServicePath();
                if (!String.IsNullOrEmpty(servicePath)) resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                servicePath = string.Empty;
            }

            return resultat;
        }

        /// <summary>
        /// Returns IsDeleteService's answer in isDelete. The status reflects only whether the call
        /// threw, not the answer.
        /// </summary>
        [DllExport("DLLMatomoC_IsDeleteService", CallingConvention.StdCall)]
        public static int DLLMatomoC_IsDeleteService([MarshalAs(UnmanagedType.Bool)] out bool isDelete)
        {
            int resultat = -1;

            try
            {
                isDelete = JSONMatomo.Instance.IsDeleteService();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                isDelete = false;
            }

            return resultat;
        }

        /// <summary>
        /// Reports whether the service exists. A false isExist with status 0 means "does not
        /// exist", while false with -1 means the check itself failed.
        /// </summary>
        [DllExport("DLLMatomoC_IsServiceExist", CallingConvention.StdCall)]
        public static int DLLMatomoC_IsServiceExist([MarshalAs(UnmanagedType.Bool)] out bool isExist)
        {
            int resultat = -1;

            try
            {
                isExist = JSONMatomo.Instance.IsServiceExist();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                isExist = false;
            }

            return resultat;
        }

        /// <summary>
        /// Reports whether the service is running, with the same split between the boolean answer
        /// and the exception-only status.
        /// </summary>
        [DllExport("DLLMatomoC_IsServiceRunning", CallingConvention.StdCall)]
        public static int DLLMatomoC_IsServiceRunning([MarshalAs(UnmanagedType.Bool)] out bool isRunning)
        {
            int resultat = -1;

            try
            {
                isRunning = JSONMatomo.Instance.IsServiceRunning();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                isRunning = false;
            }

            return resultat;
        }

        /// <summary>
        /// Reports whether the service is paused. The catch block forces isPaused to false so the
        /// out parameter is always assigned.
        /// </summary>
        [DllExport("DLLMatomoC_IsServicePaused", CallingConvention.StdCall)]
        public static int DLLMatomoC_IsServicePaused([MarshalAs(UnmanagedType.Bool)] out bool isPaused)
        {
            int resultat = -1;

            try
            {
                isPaused = JSONMatomo.Instance.IsServicePaused();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
                isPaused = false;
            }

            return resultat;
        }

        /// <summary>
        /// The service command exports that follow ignore any result from the singleton. 0 means
        /// only that DoStartService returned without throwing, not that the service is confirmed as
        /// started; the query exports above report that.
        /// </summary>
        [DllExport("DLLMatomoC_DoStartService", CallingConvention.StdCall)]
        public static int DLLMatomoC_DoStartService()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoStartService();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Pause command. The status is 0 whenever DoPauseService returns normally;
        /// DLLMatomoC_IsServicePaused confirms the resulting state.
        /// </summary>
        [DllExport("DLLMatomoC_DoPauseService", CallingConvention.StdCall)]
        public static int DLLMatomoC_DoPauseService()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoPauseService();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Continue command, following the same exception-only status as the other service
        /// commands.
        /// </summary>
        [DllExport("DLLMatomoC_DoContinueService", CallingConvention.StdCall)]
        public static int DLLMatomoC_DoContinueService()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoContinueService();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Stop command. It returns 0 as soon as DoStopService returns without throwing, and
        /// DLLMatomoC_IsServiceRunning reports the state afterwards.
        /// </summary>
        [DllExport("DLLMatomoC_DoStopService", CallingConvention.StdCall)]
        public static int DLLMatomoC_DoStopService()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoStopService();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Restart command. Any failure inside DoRestartService that does not throw still returns
        /// 0.
        /// </summary>
        [DllExport("DLLMatomoC_DoRestartService", CallingConvention.StdCall)]
        public static int DLLMatomoC_DoRestartService()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoRestartService();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Triggers sending through DoSendJSON. The status records only that the call did not
        /// throw; DLLMatomoC_GetDernierJSONEnvoye returns what the singleton recorded as sent.
        /// </summary>
        [DllExport("DLLMatomoC_DoSendJSON", CallingConvention.StdCall)]
        public static int DLLMatomoC_DoSendJSON()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSendJSON();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Forwards to DoDumpINI with no arguments, returning 0 unless it throws.
        /// </summary>
        [DllExport("DLLMatomoC_DoDumpINI", CallingConvention.StdCall)]
        public static int DLLMatomoC_DoDumpINI()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoDumpINI();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Forwards to DoLoadINI. After a load, the values returned by the Get exports reflect
        /// whatever the singleton now holds.
        /// </summary>
        [DllExport("DLLMatomoC_DoLoadINI", CallingConvention.StdCall)]
        public static int DLLMatomoC_DoLoadINI()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoLoadINI();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }


        /// <summary>
        /// Switches zipping on without any read-back. Unlike DLLMatomoC_SetIsZippedJSON, 0 does not
        /// confirm the new flag value, so DLLMatomoC_GetIsZippedJSON is the way to verify it.
        /// </summary>
        [DllExport("DLLMatomoC_DoSetIsZippedJSONOn", CallingConvention.StdCall)]
        public static int DLLMatomoC_DoSetIsZippedJSONOn()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSetIsZippedJSONOn();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Switches zipping off, with the same exception-only status as the On form.
        /// </summary>
        [DllExport("DLLMatomoC_DoSetIsZippedJSONOff", CallingConvention.StdCall)]
        public static int DLLMatomoC_DoSetIsZippedJSONOff()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSetIsZippedJSONOff();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Switches encryption on through DoSetIsEncryptedJSONOn. 0 means only that the call did
        /// not throw.
        /// </summary>
        [DllExport("DLLMatomoC_DoSetIsEncryptedJSONOn", CallingConvention.StdCall)]
        public static int DLLMatomoC_DoSetIsEncryptedJSONOn()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSetIsEncryptedJSONOn();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Switches encryption off, with no comparison against IsEncryptedJSON afterwards.
        /// </summary>
        [DllExport("DLLMatomoC_DoSetIsEncryptedJSONOff", CallingConvention.StdCall)]
        public static int DLLMatomoC_DoSetIsEncryptedJSONOff()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSetIsEncryptedJSONOff();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Switches info tracing on. The checked form is DLLMatomoC_SetIsTraceInfo, and
        /// DLLMatomoC_GetIsTraceInfo reads the result.
        /// </summary>
        [DllExport("DLLMatomoC_DoSetIsTraceInfoOn", CallingConvention.StdCall)]
        public static int DLLMatomoC_DoSetIsTraceInfoOn()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSetIsTraceInfoOn();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Switches info tracing off, returning 0 unless DoSetIsTraceInfoOff throws.
        /// </summary>
        [DllExport("DLLMatomoC_DoSetIsTraceInfoOff", CallingConvention.StdCall)]
        public static int DLLMatomoC_DoSetIsTraceInfoOff()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSetIsTraceInfoOff();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Switches error tracing on. This export and its Off counterpart are the only error-trace
        /// exports here: no getter or checked setter exists for that flag in this class.
        /// </summary>
        [DllExport("DLLMatomoC_DoSetIsTraceErrorOn", CallingConvention.StdCall)]
        public static int DLLMatomoC_DoSetIsTraceErrorOn()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSetIsTraceErrorOn();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Switches error tracing off. As with the other toggles, -1 comes only from an exception
        /// caught here.
        /// </summary>
        [DllExport("DLLMatomoC_DoSetIsTraceErrorOff", CallingConvention.StdCall)]
        public static int DLLMatomoC_DoSetIsTraceErrorOff()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSetIsTraceErrorOff();
                resultat = 0;
            }
            catch (Exception e)
            {
                MethodBase methodename = MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methodename.Name + " -- " + e.Message);
            }

            return resultat;
        }
        #endregion fonctions exportees en C
    }
}
