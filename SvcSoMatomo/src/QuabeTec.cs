/*
 * The service reads its settings from an INI file beside the executable. It then scans a queue
 * folder for JSON files, turns each one into a Matomo bulk request, posts it to the configured URL
 * and deletes the file once the post succeeds. Start loads the settings, resets the counters,
 * sends once and starts a repeating timer. Pause, Arreter and SendJSON share one lock, so a send
 * that is running finishes before the timer is stopped or disposed. Stop and Shutdown write the
 * settings and counters back to the INI. Errors are always counted and logged while error tracing
 * is on, and info lines are logged only when info tracing is on.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using QuabeTec;

namespace SvcSoMatomo
{
    /// <summary>
    /// Moteur du service : réglages et statistiques de SvcSoMatomo.ini, envoi des fichiers JSON de la
    /// file d'attente au serveur Matomo (requêtes groupées), minuteur d'envoi et traces dans
    /// SvcSoMatomo.log, les deux à côté de SvcSoMatomo.exe.
    /// </summary>
    public static class QuabeTec
    {
        /// <summary>
        /// Le mot de passe des fichiers chiffrés est celui de la bibliothèque qui les écrit.
        /// </summary>
        private const string MOT_DE_PASSE_JSON = JSONMatomo.MOT_DE_PASSE_JSON;
        private const string SECTION_MATOMO = "Matomo";
        private const string SECTION_STATISTIQUES = "Statistiques";

        /// <summary>
        /// Pause and Arreter take this lock too, so they wait for a send that is running before
        /// they touch the timer.
        /// </summary>
        private static readonly object _VerrouEnvoi = new object();
        /// <summary>
        /// Keeps log lines written from the timer thread and from command threads from interleaving
        /// in this process.
        /// </summary>
        private static readonly object _VerrouTrace = new object();
        /// <summary>
        /// Null before Start and after Stop or Shutdown, which is why Pause and Continue check it
        /// first.
        /// </summary>
        private static Timer _Minuteur = null;
        /// <summary>
        /// SendJSON reads this inside the send lock and returns at once while it is true.
        /// </summary>
        private static bool _IsPause = false;

        // Réglages, avec leurs valeurs par défaut quand le fichier INI ou la clé manque
        private const string DEFAUT_URL_MATOMO = "http://localhost:8080/matomo.php";
        private const string DEFAUT_DOSSIER_JSON = "JSON";
        private const string DEFAUT_EXTENSION_JSON = ".json";
        /// <summary>
        /// In seconds. Start and Continue multiply it by 1000 for the timer, so 60 gives a 60000 ms
        /// due time and period. Values above 2147483 no longer fit in the millisecond int.
        /// </summary>
        private const int DEFAUT_INTERVALLE_ENVOI = 60;
        private static string _URLMatomo = DEFAUT_URL_MATOMO;
        private static string _DossierJSON = DEFAUT_DOSSIER_JSON;
        private static string _ExtensionJSON = DEFAUT_EXTENSION_JSON;
        private static bool _IsZippedJSON = false;
        private static bool _IsEncryptedJSON = false;
        private static bool _IsTraceInfo = false;
        /// <summary>
        /// Error tracing is on by default and info tracing is off.
        /// </summary>
        private static bool _IsTraceError = true;
        private static int _IntervalleEnvoi = DEFAUT_INTERVALLE_ENVOI;

        // Statistiques d'envoi
        private static long _NbFichiersEnvoyes = 0;
        private static long _NbRequetesEnvoyees = 0;
        private static long _NbErreurs = 0;
        /// <summary>
        /// Stays empty until the first successful post, then holds local time in invariant
        /// "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        private static string _DateDernierEnvoi = string.Empty;

        /// <summary>
        /// Dossier de SvcSoMatomo.exe : le dossier courant d'un service n'est pas le sien.
        /// </summary>
        private static string DossierService
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }

        private static string FichierINI
        {
            get { return Path.Combine(DossierService, "SvcSoMatomo.ini"); }
        }

        private static string FichierLog
        {
            get { return Path.Combine(DossierService, "SvcSoMatomo.log"); }
        }

        #region Cycle de vie
        /// <summary>
        /// Charge l'INI et remet à zéro les statistiques de ce démarrage, puis envoie la file
        /// d'attente une fois, et de nouveau à chaque intervalle.
        /// </summary>
        public static void Start()
        {
            // The INI must be loaded first, because the interval it sets is used for the timer
            // below.
            LoadINI();
            // The statistics count only since this Start. DumpINI overwrites the stored values
            // rather than adding to them.
            _NbFichiersEnvoyes = _NbRequetesEnvoyees = _NbErreurs = 0;
            _DateDernierEnvoi = string.Empty;
            SetMatomoMessage(MatomoMessage.Start);
            _IsPause = false;
            // The first send runs on the calling thread before the timer exists. The first tick
            // then comes one full interval later.
            SendJSON();
            _Minuteur = new Timer(etat => SendJSON(), null, _IntervalleEnvoi * 1000, _IntervalleEnvoi * 1000);
        }

        public static void Stop()
        {
            Arreter();
            SetMatomoMessage(MatomoMessage.Stop);
        }

        public static void Shutdown()
        {
            Arreter();
            SetMatomoMessage(MatomoMessage.Shutdown);
        }

        /// <summary>
        /// Rien n'est envoyé jusqu'à Continue.
        /// </summary>
        public static void Pause()
        {
            lock (_VerrouEnvoi)
            {
                _IsPause = true;
                // Change to Infinite suspends the ticks without disposing the timer, so Continue
                // can restart it.
                if (_Minuteur != null) _Minuteur.Change(Timeout.Infinite, Timeout.Infinite);
            }
            SetMatomoMessage(MatomoMessage.Pause);
        }

        public static void Continue()
        {
            // The flag must be cleared before SendJSON, or that call would return without sending.
            _IsPause = false;
            SetMatomoMessage(MatomoMessage.Continue);
            SendJSON();
            // The next tick comes one full interval after Continue. Before Start the timer is
            // null, so only the immediate send happens.
            if (_Minuteur != null) _Minuteur.Change(_IntervalleEnvoi * 1000, _IntervalleEnvoi * 1000);
        }

        /// <summary>
        /// Arrête le minuteur, attend la fin d'un envoi en cours et écrit les statistiques dans l'INI.
        /// </summary>
        private static void Arreter()
        {
            lock (_VerrouEnvoi)
            {
                // The timer is disposed inside the lock, so a send in progress completes first.
                if (_Minuteur != null) _Minuteur.Dispose();
                _Minuteur = null;
            }
            // DumpINI runs after the lock is released, so the INI holds the counters as they stand
            // after the last send.
            DumpINI();
        }
        #endregion

        #region INI
        public static void LoadINI()
        {
            TelletiaINI ini = new TelletiaINI();
            // Any key missing here falls back to the default passed to each read below.
            ini.LoadFromFile(FichierINI);
            _URLMatomo = ini.ReadString(SECTION_MATOMO, "URL", DEFAUT_URL_MATOMO);
            _DossierJSON = ini.ReadString(SECTION_MATOMO, "DossierJSON", DEFAUT_DOSSIER_JSON);
            _ExtensionJSON = ini.ReadString(SECTION_MATOMO, "ExtensionJSON", DEFAUT_EXTENSION_JSON);
            _IsZippedJSON = ini.ReadBool(SECTION_MATOMO, "IsZippedJSON", false);
            _IsEncryptedJSON = ini.ReadBool(SECTION_MATOMO, "IsEncryptedJSON", false);
            _IsTraceInfo = ini.ReadBool(SECTION_MATOMO, "IsTraceInfo", false);
            _IsTraceError = ini.ReadBool(SECTION_MATOMO, "IsTraceError", true);
            _IntervalleEnvoi = ini.ReadInteger(SECTION_MATOMO, "IntervalleEnvoi", DEFAUT_INTERVALLE_ENVOI);
        }

        public static void DumpINI()
        {
            TelletiaINI ini = new TelletiaINI();
            // The current file is loaded first, and the keys below are then overwritten before it
            // is saved. Settings changed by the command methods therefore persist to the next
            // Start.
            ini.LoadFromFile(FichierINI);
            ini.WriteString(SECTION_MATOMO, "URL", _URLMatomo);
            ini.WriteString(SECTION_MATOMO, "DossierJSON", _DossierJSON);
            ini.WriteString(SECTION_MATOMO, "ExtensionJSON", _ExtensionJSON);
            ini.WriteBool(SECTION_MATOMO, "IsZippedJSON", _IsZippedJSON);
            ini.WriteBool(SECTION_MATOMO, "IsEncryptedJSON", _IsEncryptedJSON);
            ini.WriteBool(SECTION_MATOMO, "IsTraceInfo", _IsTraceInfo);
            ini.WriteBool(SECTION_MATOMO, "IsTraceError", _IsTraceError);
            ini.WriteInteger(SECTION_MATOMO, "IntervalleEnvoi", _IntervalleEnvoi);
            // Interlocked.Read gives an untorn 64-bit read while other threads may be
            // incrementing.
            ini.WriteInteger(SECTION_STATISTIQUES, "NbFichiersEnvoyes", Interlocked.Read(ref _NbFichiersEnvoyes));
            ini.WriteInteger(SECTION_STATISTIQUES, "NbRequetesEnvoyees", Interlocked.Read(ref _NbRequetesEnvoyees));
            ini.WriteInteger(SECTION_STATISTIQUES, "NbErreurs", Interlocked.Read(ref _NbErreurs));
            ini.WriteString(SECTION_STATISTIQUES, "DateDernierEnvoi", _DateDernierEnvoi);
            ini.SaveToFile(FichierINI);
        }
        #endregion

        #region Envoi
        /// <summary>
        /// Envoie chaque fichier de la file d'attente, puis le supprime. Un fichier en échec reste
        /// pour l'envoi suivant. Deux envois ne se font jamais en même temps.
        /// </summary>
        public static void SendJSON()
        {
            MethodBase methode = MethodBase.GetCurrentMethod();
            lock (_VerrouEnvoi)
            {
                if (_IsPause) return;
                // _DossierJSON is relative to the service folder. If it holds an absolute path,
                // Path.Combine returns that path unchanged.
                string dossierJSON = Path.Combine(DossierService, _DossierJSON);
                try
                {
                    if (!Directory.Exists(dossierJSON))
                    {
                        // A missing folder is counted as a new error on every tick until it
                        // appears.
                        SetMatomoError(MatomoError.PathNotExist, methode.Name, "Dossier JSON absent : " + dossierJSON);
                        return;
                    }
                    // With the default extension the pattern is "*.json".
                    foreach (string fichierJSON in Directory.GetFiles(dossierJSON, "*" + _ExtensionJSON))
                    {
                        // Each file reports its own read, decode and HTTP failures, so one bad
                        // file does not stop the rest. Any exception it does not catch ends the
                        // loop for this tick and is counted below.
                        EnvoyerFichierJSON(fichierJSON);
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    SetMatomoError(MatomoError.UnauthorizedAccessException, methode.Name, ex.Message);
                }
                catch (Exception ex)
                {
                    SetMatomoError(MatomoError.SendAllJSON, methode.Name, ex.Message);
                }
            }
        }

        private static void EnvoyerFichierJSON(string fichierJSON)
        {
            MethodBase methode = MethodBase.GetCurrentMethod();
            string contenu;
            try
            {
                contenu = File.ReadAllText(fichierJSON);
            }
            catch (Exception ex)
            {
                SetMatomoError(MatomoError.ReadingJSON, methode.Name, fichierJSON + " : " + ex.Message);
                return;
            }

            string chaineJSON = DecryptJSON(contenu);
            // Null means decryption or unzipping failed and was already recorded there, so the
            // file stays queued.
            if (chaineJSON == null) return;
            MatomoBulkRequest bulkRequest = TelletiaJSON.GetObjetFromJSON<MatomoBulkRequest>(chaineJSON);
            // An unreadable file is not deleted, so it is reported again on every tick.
            if (bulkRequest == null || bulkRequest.requests == null)
            {
                SetMatomoError(MatomoError.DeserialisingJSON, methode.Name, "Fichier JSON illisible : " + fichierJSON);
                return;
            }

            try
            {
                // An invalid URL makes Create throw an exception that is not a WebException. It
                // reaches the catch in SendJSON.
                HttpWebRequest requete = (HttpWebRequest)WebRequest.Create(_URLMatomo);
                requete.Method = "POST";
                requete.ContentType = "application/json";
                // The body is the deserialized object serialized again, not the raw text of the
                // file.
                byte[] corps = Encoding.UTF8.GetBytes(TelletiaJSON.GetJSONFromObjet(bulkRequest));
                using (Stream flux = requete.GetRequestStream())
                {
                    flux.Write(corps, 0, corps.Length);
                }
                // GetResponse throws a WebException for error statuses, which the catch below
                // handles. This check covers successful statuses other than 200.
                using (HttpWebResponse reponse = (HttpWebResponse)requete.GetResponse())
                {
                    if (reponse.StatusCode != HttpStatusCode.OK)
                    {
                        SetMatomoError(MatomoError.HTTPResponse, methode.Name, _URLMatomo + " : " + (int)reponse.StatusCode);
                        return;
                    }
                }
            }
            catch (WebException ex)
            {
                SetMatomoError(MatomoError.HTTPResponse, methode.Name, _URLMatomo + " : " + ex.Message);
                return;
            }

            // The counters change only after a 200 response. A file holding 3 requests adds 1 file
            // and 3 requests.
            Interlocked.Increment(ref _NbFichiersEnvoyes);
            Interlocked.Add(ref _NbRequetesEnvoyees, bulkRequest.requests.Count);
            _DateDernierEnvoi = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            try
            {
                // Deletion comes after counting. If it fails, the file is sent again on the next
                // tick and counted twice.
                File.Delete(fichierJSON);
            }
            catch (Exception ex)
            {
                SetMatomoError(MatomoError.DeletingJSON, methode.Name, fichierJSON + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Défait le chiffrement puis le zip selon les réglages du service ; null en cas d'échec
        /// (l'erreur DecryptJSON est comptée par TelletiaCrypto ou TelletiaZip).
        /// </summary>
        private static string DecryptJSON(string contenu)
        {
            // Decryption comes before unzipping, so an encrypted and zipped file must hold the
            // encrypted form of the zipped base64 text.
            if (_IsEncryptedJSON) contenu = TelletiaCrypto.Decrypte(contenu, MOT_DE_PASSE_JSON);
            // The null check keeps a failed decryption from reaching the unzip step.
            if (_IsZippedJSON && contenu != null) contenu = TelletiaZip.GetStringFromZipString(contenu);
            return contenu;
        }
        #endregion

        #region Réglages par commande
        public static void SetIsZippedJSONOn()
        {
            // Flags set here are used by the next send and saved to the INI only by Stop or
            // Shutdown.
            _IsZippedJSON = true;
            SetMatomoMessage(MatomoMessage.IsZippedJSONOn);
        }

        public static void SetIsZippedJSONOff()
        {
            _IsZippedJSON = false;
            SetMatomoMessage(MatomoMessage.IsZippedJSONOff);
        }

        public static void SetIsEncryptedJSONOn()
        {
            _IsEncryptedJSON = true;
            SetMatomoMessage(MatomoMessage.IsEncryptedJSONOn);
        }

        public static void SetIsEncryptedJSONOff()
        {
            _IsEncryptedJSON = false;
            SetMatomoMessage(MatomoMessage.IsEncryptedJSONOff);
        }

        public static void SetIsTraceInfoOn()
        {
            _IsTraceInfo = true;
            SetMatomoMessage(MatomoMessage.IsTraceInfoOn);
        }

        /// <summary>
        /// Le message est tracé avant la coupure, pour qu'elle figure dans le journal.
        /// </summary>
        public static void SetIsTraceInfoOff()
        {
            SetMatomoMessage(MatomoMessage.IsTraceInfoOff);
            _IsTraceInfo = false;
        }

        public static void SetIsTraceErrorOn()
        {
            _IsTraceError = true;
            SetMatomoMessage(MatomoMessage.IsTraceErrorOn);
        }

        public static void SetIsTraceErrorOff()
        {
            // Errors are still counted in NbErreurs while their tracing is off.
            _IsTraceError = false;
            SetMatomoMessage(MatomoMessage.IsTraceErrorOff);
        }
        #endregion

        #region Traces
        /// <summary>
        /// Compte l'erreur dans les statistiques et, tant que les traces d'erreur sont actives,
        /// l'ajoute datée au journal.
        /// </summary>
        public static void SetMatomoError(MatomoError erreur, string methode, string message)
        {
            // The increment comes before the trace test, so NbErreurs counts every error whether
            // or not it is logged.
            Interlocked.Increment(ref _NbErreurs);
            if (_IsTraceError) Journaliser(string.Format("Erreur {0} {1} : {2}", erreur, methode, message));
        }

        public static void SetMatomoMessage(MatomoMessage message)
        {
            if (_IsTraceInfo) Journaliser("Info " + message);
        }

        private static void Journaliser(string ligne)
        {
            lock (_VerrouTrace)
            {
                // Each line gets a local time stamp. The file is reopened for every append.
                File.AppendAllText(FichierLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + ligne + Environment.NewLine);
            }
        }
        #endregion
    }
}
