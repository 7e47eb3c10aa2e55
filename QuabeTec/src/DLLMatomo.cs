/*
 * Exposes JSONMatomo.Instance operations as flat static methods that report success as an int
 * status code instead of returning values or throwing. Strings are marshaled as BSTR and booleans
 * as 4-byte Win32 BOOL for a native caller. Every method follows the same shape: it starts at -1
 * and calls one JSONMatomo.Instance member inside a try block. It sets 0 (or, for the two
 * file-path getters, 1 or 0) only when that call and any follow-up check succeed. On any exception
 * it writes the method name and message to the debug output. Values come back through out
 * parameters, which every catch branch assigns, so on failure they hold an empty string, a default
 * flag or an error text. The class keeps no state of its own; configuration, request building,
 * export and service control all go through JSONMatomo.Instance.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Reflection;

using QuabeTec;

namespace QuabeTec
{
    /// <summary>
    /// Static class with no fields: each public method is a self-contained wrapper, so a new entry
    /// point means copying the same -1 / try / 0 / catch-and-trace pattern and keeping the
    /// parameter marshaling attributes for native callers.
    /// </summary>
    public static class DLLMatomo
    {
        /// <summary>
        /// Returns 0 when IsServicePret() is true and -1 when it is false or throws; to the caller
        /// a false answer and an exception look the same, and only the debug output tells them
        /// apart.
        /// </summary>
        public static int DLLMatomo_IsServicePret()
        {
            // -1 is the failure value and is replaced only after the wrapped call succeeds, so an
            // exception at any point in the try block leaves it in place.
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.IsServicePret())
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                // GetCurrentMethod names the running wrapper, so the trace reads
                // "DLLMatomo_IsServicePret -- <exception message>". Debug.WriteLine is compiled
                // only into DEBUG builds, so in a release build the exception is swallowed with no
                // trace at all.
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Passes the site identifier received as a BSTR straight to SetConfig. Nothing here checks
        /// idSite, so a null or empty value reaches JSONMatomo unchanged, and only a true result
        /// gives 0.
        /// </summary>
        public static int DLLMatomo_SetConfig([MarshalAs(UnmanagedType.BStr)] string idSite)
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.SetConfig(idSite))
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }


        /// <summary>
        /// Reads the configured site identifier into idSite. A null or empty value gives -1 even
        /// though nothing threw, and idSite then carries that null or empty value back to the
        /// caller.
        /// </summary>
        public static int DLLMatomo_GetConfig([MarshalAs(UnmanagedType.BStr)] out string idSite)
        {
            int resultat = -1;

            try
            {
                idSite = JSONMatomo.Instance.GetConfig();
                // The status depends on the content of the returned value, not merely on the call
                // completing. A site id of "3" gives 0, while "" gives -1 with idSite set to "".
                if (string.IsNullOrEmpty(idSite) == false)
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                // C# requires an out parameter to be assigned on every path; the catch branch sets
                // an empty string so the caller gets a defined BSTR even after an exception.
                idSite = string.Empty;
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }


        /// <summary>
        /// Maps the boolean from ClearJSON to a status: true gives 0, and false or an exception
        /// gives -1.
        /// </summary>
        public static int DLLMatomo_ClearJSON()
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.ClearJSON())
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }


        /// <summary>
        /// Same boolean-to-status mapping, applied to ExportJSON: true gives 0, and false or an
        /// exception gives -1.
        /// </summary>
        public static int DLLMatomo_ExportJSON()
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.ExportJSON())
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }


        /// <summary>
        /// Same mapping for ExportJSONTemp; the wrapper adds nothing beyond turning true into 0 and
        /// anything else into -1.
        /// </summary>
        public static int DLLMatomo_ExportJSONTemp()
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.ExportJSONTemp())
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Same mapping for ExportAllJSONTemp; true gives 0, and false or an exception gives -1.
        /// </summary>
        public static int DLLMatomo_ExportAllJSONTemp()
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.ExportAllJSONTemp())
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }


        /// <summary>
        /// Same mapping for DumpJSON; what is dumped and where is decided entirely inside
        /// JSONMatomo.Instance.
        /// </summary>
        public static int DLLMatomo_DumpJSON()
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.DumpJSON())
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Forwards the target file name unchanged. The explicit "== true" is the same test as the
        /// bare boolean used by the wrappers above.
        /// </summary>
        public static int DLLMatomo_ExportJSONFichier([MarshalAs(UnmanagedType.BStr)] string nomFichierJSON)
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.ExportJSONFichier(nomFichierJSON) == true)
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Unlike the boolean wrappers, success here only means GetJSONFromFichier did not throw:
        /// any returned string, including null or empty, gives 0.
        /// </summary>
        public static int DLLMatomo_GetJSONFromFichier([MarshalAs(UnmanagedType.BStr)] string nomFichierJSON, [MarshalAs(UnmanagedType.BStr)] out string chaineJSON)
        {
            int resultat = -1;

            try
            {
                chaineJSON = JSONMatomo.Instance.GetJSONFromFichier(nomFichierJSON);
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);

                // On failure chaineJSON holds a fixed prefix followed by the exception message,
                // which is not JSON, so callers must test the return code before parsing the
                // string.
                chaineJSON = "Erreur dans l'obtention du JSON " + exc.Message;
            }

            return resultat;
        }


        /// <summary>
        /// Returns the last sent JSON text; the status is 0 whenever the getter does not throw,
        /// whatever the content.
        /// </summary>
        public static int DLLMatomo_GetDernierJSONEnvoye([MarshalAs(UnmanagedType.BStr)] out string chaineJSON)
        {
            int resultat = -1;

            try
            {
                chaineJSON = JSONMatomo.Instance.GetDernierJSONEnvoye();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);

                // As in the other text getters, the out string becomes a readable error message on
                // failure, so a non-empty string alone does not prove success.
                chaineJSON = "Erreur dans l'obtention du dernier JSON : " + exc.Message;
            }

            return resultat;
        }

        /// <summary>
        /// Returns the name of the last sent JSON file. The status is 0 whenever the getter does
        /// not throw, even for an empty name.
        /// </summary>
        public static int DLLMatomo_GetDernierFichierJSONEnvoye([MarshalAs(UnmanagedType.BStr)] out string fichierJSON)
        {
            int resultat = -1;

            try
            {
                fichierJSON = JSONMatomo.Instance.GetDernierFichierJSONEnvoye();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);

                // On failure fichierJSON holds error text rather than a path, so passing it on to
                // file APIs without checking the status would use that text as a file name.
                fichierJSON = "Erreur dans l'obtention du nom du fichier JSON : " + exc.Message;
            }

            return resultat;
        }


        /// <summary>
        /// Returns the JSON currently held by JSONMatomo.Instance. It follows the same rule as the
        /// other text getters: 0 when no exception occurs, and an error text in the out string
        /// otherwise.
        /// </summary>
        public static int DLLMatomo_GetJSONCourant([MarshalAs(UnmanagedType.BStr)] out string chaineJSON)
        {
            int resultat = -1;

            try
            {
                chaineJSON = JSONMatomo.Instance.GetJSONCourant();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);

                chaineJSON = "Erreur dans l'obtention du JSON " + exc.Message;
            }

            return resultat;
        }

        /// <summary>
        /// Short form of the start request. It forwards the five caller values and fills the last
        /// two AddRequestJSONStart arguments with string.Empty, so it equals
        /// DLLMatomo_AddRequestJSONStartComplet called with empty versionThales and
        /// materielTopoUtilise.
        /// </summary>
        public static int DLLMatomo_AddRequestJSONStart([MarshalAs(UnmanagedType.BStr)] string codeApplication, [MarshalAs(UnmanagedType.BStr)] string codeCle, [MarshalAs(UnmanagedType.BStr)] string versionApplication, [MarshalAs(UnmanagedType.BStr)] string langueAplication, [MarshalAs(UnmanagedType.BStr)] string versionNoyau)
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.AddRequestJSONStart(codeApplication, codeCle, versionApplication, langueAplication, versionNoyau, string.Empty, string.Empty) == true)
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Full form that passes all seven values to AddRequestJSONStart in the same order they
        /// arrive. Swapping any two BSTR parameters would silently send them to the wrong field,
        /// since all seven are strings.
        /// </summary>
        public static int DLLMatomo_AddRequestJSONStartComplet([MarshalAs(UnmanagedType.BStr)] string codeApplication, [MarshalAs(UnmanagedType.BStr)] string codeCle, [MarshalAs(UnmanagedType.BStr)] string versionApplication, [MarshalAs(UnmanagedType.BStr)] string langueAplication, [MarshalAs(UnmanagedType.BStr)] string versionNoyau, [MarshalAs(UnmanagedType.BStr)] string versionThales, [MarshalAs(UnmanagedType.BStr)] string materielTopoUtilise)
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.AddRequestJSONStart(codeApplication, codeCle, versionApplication, langueAplication, versionNoyau, versionThales, materielTopoUtilise) == true)
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Calls AddRequestJSONEnd with true. The sibling DLLMatomo_AddRequestJSONEndSansEnvoiJSON
        /// passes false, and that flag is the only difference between the two entry points.
        /// </summary>
        public static int DLLMatomo_AddRequestJSONEnd()
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.AddRequestJSONEnd(true) == true)
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Same as DLLMatomo_AddRequestJSONEnd but passes false to AddRequestJSONEnd; 0 only when
        /// that call returns true.
        /// </summary>
        public static int DLLMatomo_AddRequestJSONEndSansEnvoiJSON()
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.AddRequestJSONEnd(false) == true)
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Maps the single title string to AddRequestJSONSetModule. The detail variant below calls
        /// AddRequestJSONSetModuleDetail instead.
        /// </summary>
        public static int DLLMatomo_AddRequestJSONSetTitreEntier([MarshalAs(UnmanagedType.BStr)] string titre)
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.AddRequestJSONSetModule(titre) == true)
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Forwards both title and detail to AddRequestJSONSetModuleDetail; 0 only when it returns
        /// true.
        /// </summary>
        public static int DLLMatomo_AddRequestJSONSetTitreDetail([MarshalAs(UnmanagedType.BStr)] string titre, [MarshalAs(UnmanagedType.BStr)] string detail)
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.AddRequestJSONSetModuleDetail(titre, detail) == true)
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Passes null for nomAction and 0 for valeurEvenement. A simple command is therefore the
        /// same call as DLLMatomo_AddRequestJSONCommande(groupe, action, null, 0).
        /// </summary>
        public static int DLLMatomo_AddRequestJSONCommandeSimple([MarshalAs(UnmanagedType.BStr)] string groupeDeCommande, [MarshalAs(UnmanagedType.BStr)] string typeAction)
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.AddRequestJSONCommande(groupeDeCommande, typeAction, null, 0) == true)
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Full command form; valeurEvenement arrives as a plain 32-bit int with no MarshalAs
        /// attribute and is forwarded unchanged.
        /// </summary>
        public static int DLLMatomo_AddRequestJSONCommande([MarshalAs(UnmanagedType.BStr)] string groupeDeCommande, [MarshalAs(UnmanagedType.BStr)] string typeAction, [MarshalAs(UnmanagedType.BStr)] string nomAction, int valeurEvenement)
        {
            int resultat = -1;

            try
            {
                if (JSONMatomo.Instance.AddRequestJSONCommande(groupeDeCommande, typeAction, nomAction, valeurEvenement) == true)
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }


        /// <summary>
        /// Gives 0 only for a non-empty extension. A null or empty value gives -1 and is returned
        /// as is in extensionJSON, while an exception gives -1 with string.Empty.
        /// </summary>
        public static int DLLMatomo_GetJSONExtension([MarshalAs(UnmanagedType.BStr)] out string extensionJSON)
        {
            int resultat = -1;

            try
            {
                extensionJSON = JSONMatomo.Instance.GetJSONExtension();
                
                if( string.IsNullOrEmpty(extensionJSON) == false)
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);

                extensionJSON = string.Empty;
            }

            return resultat;
        }


        /// <summary>
        /// Reads the flag through GetIsEncryptedJSON, then compares it with the IsEncryptedJSON
        /// property. The result is 0 when both agree and -1 when they differ; on an exception
        /// isEncrypted is forced to false.
        /// </summary>
        public static int DLLMatomo_GetIsEncryptedJSON([MarshalAs(UnmanagedType.Bool)] out bool isEncrypted)
        {
            int resultat = -1;

            try
            {
                isEncrypted = JSONMatomo.Instance.GetIsEncryptedJSON();
                
                // The status reflects agreement between the getter method and the property, not
                // whether encryption is on: both reading false still gives 0 with isEncrypted
                // false.
                if (JSONMatomo.Instance.IsEncryptedJSON == isEncrypted)
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);

                isEncrypted = false;
            }

            return resultat;
        }


        /// <summary>
        /// Same two-step pattern as the encryption getter: it reads through GetIsZippedJSON and
        /// gives 0 only if the IsZippedJSON property holds the same value.
        /// </summary>
        public static int DLLMatomo_GetIsZippedJSON([MarshalAs(UnmanagedType.Bool)] out bool isZipped)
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
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);

                // On an exception the out flag is false, so a caller ignoring the status reads
                // compression as off.
                isZipped = false;
            }

            return resultat;
        }


        /// <summary>
        /// Reads the folder through GetDossierJSONMatomo and gives 0 only if the DossierJSONMatomo
        /// property equals it. String == is ordinal, and two null values also compare equal, so a
        /// null folder can still give 0.
        /// </summary>
        public static int DLLMatomo_GetDossierJSONMatomo([MarshalAs(UnmanagedType.BStr)] out string nomDossierJSON)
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
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);

                nomDossierJSON = string.Empty;
            }

            return resultat;
        }


        /// <summary>
        /// Unlike most wrappers this one has three outcomes: 1 when the returned path names an
        /// existing file, 0 when it does not, and -1 with an empty path on exception.
        /// </summary>
        public static int DLLMatomo_GetFichierJSONMatomo([MarshalAs(UnmanagedType.BStr)] out string nomFichierJSON)
        {
            int resultat = -1;

            try
            {
                nomFichierJSON = JSONMatomo.Instance.GetFichierJSONMatomo();

                // File.Exists returns false, rather than throwing, for null, empty or invalid
                // paths, for directories and for paths the process cannot check. All of those
                // cases give 0, not -1.
                if (System.IO.File.Exists(nomFichierJSON) == true)
                {
                    resultat = 1;
                }
                else
                    resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);

                nomFichierJSON = string.Empty;
            }

            return resultat;
        }

        /// <summary>
        /// Same three-way result as DLLMatomo_GetFichierJSONMatomo for the value returned by
        /// GetDossierFichierJSONMatomo: 1 if File.Exists accepts it, 0 if not, -1 on exception.
        /// </summary>
        public static int DLLMatomo_GetDossierFichierJSONMatomo([MarshalAs(UnmanagedType.BStr)] out string nomDossierFichierJSON)
        {
            int resultat = -1;

            try
            {
                nomDossierFichierJSON = JSONMatomo.Instance.GetDossierFichierJSONMatomo();

                // File.Exists is false for an existing directory, so this branch gives 1 only when
                // the returned string names a file.
                if (System.IO.File.Exists(nomDossierFichierJSON) == true)
                {
                    resultat = 1;
                }
                else
                    resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);

                nomDossierFichierJSON = string.Empty;
            }

            return resultat;
        }


        /// <summary>
        /// Reads the executable folder and gives 0 only if the DossierExecutable property holds the
        /// same string by ordinal comparison.
        /// </summary>
        public static int DLLMatomo_GetDossierExecutable([MarshalAs(UnmanagedType.BStr)] out string nomDossierExecutable)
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
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);

                nomDossierExecutable = string.Empty;
            }

            return resultat;
        }


        /// <summary>
        /// Returns the trace flag with status 0 whenever the getter does not throw; there is no
        /// read-back comparison here, unlike the encryption and compression getters.
        /// </summary>
        public static int DLLMatomo_GetIsTraceInfo([MarshalAs(UnmanagedType.Bool)] out bool isTrace)
        {
            int resultat = -1;

            try
            {
                isTrace = JSONMatomo.Instance.GetIsTraceInfo();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
                isTrace = false;
            }

            return resultat;
        }


        /// <summary>
        /// Returns the flag from GetIsSuppressionTempPrecedent with status 0 when no exception
        /// occurs.
        /// </summary>
        public static int DLLMatomo_GetIsSuppressionTempPrecedent([MarshalAs(UnmanagedType.Bool)] out bool isSuppression)
        {
            int resultat = -1;

            try
            {
                isSuppression = JSONMatomo.Instance.GetIsSuppressionTempPrecedent();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);

                // On an exception the out flag is set to true, the opposite of the false used by
                // the other boolean getters. A caller that ignores the -1 status would therefore
                // read suppression as enabled.
                isSuppression = true;
            }

            return resultat;
        }

        /// <summary>
        /// Calls the setter, then reads back JSONExtension and gives 0 only if it equals the value
        /// sent. The comparison is ordinal, so any change the setter makes to the string, such as
        /// to case or a prefix, makes the status -1.
        /// </summary>
        public static int DLLMatomo_SetJSONExtension([MarshalAs(UnmanagedType.BStr)] string extensionJSON)
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.SetJSONExtension(extensionJSON);

                // This read-back is what separates a setter that stored a different value from one
                // that stored exactly what was passed. A void setter that ignores its input
                // without throwing is still caught here.
                if (JSONMatomo.Instance.JSONExtension == extensionJSON)
                {
                    resultat = 0;
                }
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Sets the encryption flag, then confirms it through the IsEncryptedJSON property. For
        /// example, sending true gives 0 only if the property afterwards reads true.
        /// </summary>
        public static int DLLMatomo_SetIsEncryptedJSON([MarshalAs(UnmanagedType.Bool)] bool isEncrypted)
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
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Sets the compression flag and confirms it through IsZippedJSON. It is the checked
        /// counterpart of the Do…On/Off wrappers near the end, which do not read back.
        /// </summary>
        public static int DLLMatomo_SetIsZippedJSON([MarshalAs(UnmanagedType.Bool)] bool isZipped)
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
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Stores the JSON folder and confirms it by ordinal comparison with DossierJSONMatomo. Any
        /// trailing separator or case change made by the setter gives -1.
        /// </summary>
        public static int DLLMatomo_SetDossierJSONMatomo([MarshalAs(UnmanagedType.BStr)] string nomDossierJSON)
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
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Stores the JSON file name and confirms it against FichierJSONMatomo. It does not check
        /// that the file exists; DLLMatomo_GetFichierJSONMatomo does that.
        /// </summary>
        public static int DLLMatomo_SetFichierJSONMatomo([MarshalAs(UnmanagedType.BStr)] string nomFichierJSON)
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
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }


        /// <summary>
        /// Stores the executable folder and gives 0 only when DossierExecutable reads back the
        /// identical string.
        /// </summary>
        public static int DLLMatomo_SetDossierExecutable([MarshalAs(UnmanagedType.BStr)] string nomDossierExecutable)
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
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }


        /// <summary>
        /// Sets the trace flag and confirms it through IsTraceInfo; 0 only when the property
        /// matches the requested value.
        /// </summary>
        public static int DLLMatomo_SetIsTraceInfo([MarshalAs(UnmanagedType.Bool)] bool isTrace)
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
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Sets the flag and confirms it through IsSuppressionTempPrecedent. A mismatch and an
        /// exception both give -1 with no out value.
        /// </summary>
        public static int DLLMatomo_SetIsSuppressionTempPrecedent([MarshalAs(UnmanagedType.Bool)] bool isSuppression)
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
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }


        /// <summary>
        /// Reports whether IsCreateService returned true through isCreate. The status only says the
        /// call completed: 0 with isCreate false is a normal answer, and -1 means the flag is a
        /// forced false.
        /// </summary>
        public static int DLLMatomo_IsCreateService([MarshalAs(UnmanagedType.Bool)] out bool isCreate)
        {
            int resultat = -1;

            try
            {
                isCreate = JSONMatomo.Instance.IsCreateService();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
                isCreate = false;
            }

            return resultat;
        }

        /// <summary>
        /// Gives 0 only for a non-empty path. A null or empty result gives -1 and is passed back as
        /// is, while an exception gives -1 with string.Empty.
        /// </summary>
        public static int DLLMatomo_GetServicePath([MarshalAs(UnmanagedType.BStr)] out string servicePath)
        {
            int resultat = -1;

            try
            {
                servicePath = JSONMatomo.Instance.GetServicePath();
                if(string.IsNullOrEmpty(servicePath) == false)
                    resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
                servicePath = string.Empty;
            }

            return resultat;

        }

        /// <summary>
        /// Same pattern as DLLMatomo_IsCreateService for IsDeleteService: status 0 means the flag
        /// is genuine, and -1 means it was forced to false.
        /// </summary>
        public static int DLLMatomo_IsDeleteService([MarshalAs(UnmanagedType.Bool)] out bool isDelete)
        {
            int resultat = -1;

            try
            {
                isDelete = JSONMatomo.Instance.IsDeleteService();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
                isDelete = false;
            }

            return resultat;
        }

        /// <summary>
        /// Returns the existence flag from IsServiceExist. The caller must read both the status and
        /// isExist, because false with 0 and false with -1 mean different things.
        /// </summary>
        public static int DLLMatomo_IsServiceExist([MarshalAs(UnmanagedType.Bool)] out bool isExist)
        {
            int resultat = -1;

            try
            {
                isExist = JSONMatomo.Instance.IsServiceExist();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
                isExist = false;
            }

            return resultat;
        }

        /// <summary>
        /// Returns the running flag from IsServiceRunning; the flag is forced to false on an
        /// exception.
        /// </summary>
        public static int DLLMatomo_IsServiceRunning([MarshalAs(UnmanagedType.Bool)] out bool isRunning)
        {
            int resultat = -1;

            try
            {
                isRunning = JSONMatomo.Instance.IsServiceRunning();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
                isRunning = false;
            }

            return resultat;
        }


        /// <summary>
        /// Returns the paused flag from IsServicePaused, using the same 0 or forced-false rule as
        /// the other service queries.
        /// </summary>
        public static int DLLMatomo_IsServicePaused([MarshalAs(UnmanagedType.Bool)] out bool isPaused)
        {
            int resultat = -1;

            try
            {
                isPaused = JSONMatomo.Instance.IsServicePaused();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
                isPaused = false;
            }

            return resultat;
        }


        /// <summary>
        /// Wraps a void call, so success only means DoStartService returned without throwing.
        /// Whether the service actually started is checked separately through
        /// DLLMatomo_IsServiceRunning.
        /// </summary>
        public static int DLLMatomo_DoStartService()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoStartService();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Void wrapper for DoPauseService: 0 when it returns, -1 when it throws. The paused state
        /// can be confirmed with DLLMatomo_IsServicePaused.
        /// </summary>
        public static int DLLMatomo_DoPauseService()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoPauseService();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Void wrapper for DoContinueService; the status carries no information beyond the absence
        /// of an exception.
        /// </summary>
        public static int DLLMatomo_DoContinueService()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoContinueService();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Void wrapper for DoStopService: 0 when it returns, -1 when it throws.
        /// </summary>
        public static int DLLMatomo_DoStopService()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoStopService();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Void wrapper for DoRestartService, with the same exception-only success rule.
        /// </summary>
        public static int DLLMatomo_DoRestartService()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoRestartService();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Void wrapper for DoSendJSON; it reports no send result, only whether the call threw.
        /// </summary>
        public static int DLLMatomo_DoSendJSON()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSendJSON();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Void wrapper for DoDumpINI: 0 when it returns, -1 when it throws.
        /// </summary>
        public static int DLLMatomo_DoDumpINI()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoDumpINI();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Void wrapper for DoLoadINI; the values it loads can be read back afterwards through the
        /// Get… wrappers above.
        /// </summary>
        public static int DLLMatomo_DoLoadINI()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoLoadINI();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Unlike DLLMatomo_SetIsZippedJSON, this wrapper does not read the flag back, so 0 only
        /// means DoSetIsZippedJSONOn returned without throwing.
        /// </summary>
        public static int DLLMatomo_DoSetIsZippedJSONOn()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSetIsZippedJSONOn();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Counterpart of the On wrapper with the same unchecked rule; DLLMatomo_GetIsZippedJSON
        /// can confirm the result.
        /// </summary>
        public static int DLLMatomo_DoSetIsZippedJSONOff()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSetIsZippedJSONOff();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Turns encryption on through DoSetIsEncryptedJSONOn without reading the flag back, unlike
        /// DLLMatomo_SetIsEncryptedJSON.
        /// </summary>
        public static int DLLMatomo_DoSetIsEncryptedJSONOn()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSetIsEncryptedJSONOn();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Turns encryption off with the same unchecked status; DLLMatomo_GetIsEncryptedJSON can
        /// confirm the result.
        /// </summary>
        public static int DLLMatomo_DoSetIsEncryptedJSONOff()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSetIsEncryptedJSONOff();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Unchecked counterpart of DLLMatomo_SetIsTraceInfo(true): 0 when DoSetIsTraceInfoOn does
        /// not throw.
        /// </summary>
        public static int DLLMatomo_DoSetIsTraceInfoOn()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSetIsTraceInfoOn();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Unchecked counterpart of DLLMatomo_SetIsTraceInfo(false).
        /// </summary>
        public static int DLLMatomo_DoSetIsTraceInfoOff()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSetIsTraceInfoOff();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Calls DoSetIsTraceErrorOn; this class has no getter or checked setter for this flag, so
        /// the exception-only status is the only feedback a caller gets.
        /// </summary>
        public static int DLLMatomo_DoSetIsTraceErrorOn()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSetIsTraceErrorOn();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }

        /// <summary>
        /// Calls DoSetIsTraceErrorOff with the same exception-only status; the flag cannot be read
        /// back through any wrapper in this class.
        /// </summary>
        public static int DLLMatomo_DoSetIsTraceErrorOff()
        {
            int resultat = -1;

            try
            {
                JSONMatomo.Instance.DoSetIsTraceErrorOff();
                resultat = 0;
            }
            catch (Exception exc)
            {
                MethodBase methode = MethodInfo.GetCurrentMethod();
                System.Diagnostics.Debug.WriteLine(methode.Name + " -- " + exc.Message);
            }

            return resultat;
        }
    }
}
