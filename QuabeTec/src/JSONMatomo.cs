namespace QuabeTec
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;

    /// <summary>
    /// The one shared instance behind DLLMatomo and DLLMatomoC. It records the session's tracking
    /// hits as Matomo bulk requests, writes them as queue files (zipped, then encrypted, per the
    /// flags) in DossierJSONMatomo, and drives the SvcSoMatomo service through sc.exe.
    /// </summary>
    public class JSONMatomo
    {
        /// <summary>
        /// Password of TelletiaCrypto for the queue files; the service uses the same one.
        /// </summary>
        public const string MOT_DE_PASSE_JSON = "SoMatomo#JSON";
        public const string NOM_SERVICE = "SvcSoMatomo";

        private static readonly Lazy<JSONMatomo> _Instance = new Lazy<JSONMatomo>(() => new JSONMatomo());
        public static JSONMatomo Instance { get { return _Instance.Value; } }

        private readonly MatomoJSONClass _MatomoJSON = new MatomoJSONClass();
        private MatomoBulkRequest _BulkRequest = new MatomoBulkRequest { requests = new List<string>() };
        private string _DernierFichierTemp = null;
        private string _DernierFichierJSONEnvoye = string.Empty;
        private string _DernierJSONEnvoye = string.Empty;

        private JSONMatomo()
        {
            JSONExtension = ".json";
            IsEncryptedJSON = false;
            IsZippedJSON = false;
            DossierExecutable = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            DossierJSONMatomo = Path.Combine(DossierExecutable, "JSON");
            FichierJSONMatomo = "SoMatomo" + JSONExtension;
            IsTraceInfo = false;
            IsSuppressionTempPrecedent = true;
        }

        #region Paramètres
        public string JSONExtension { get; set; }
        public bool IsEncryptedJSON { get; set; }
        public bool IsZippedJSON { get; set; }
        public string DossierExecutable { get; set; }
        public string DossierJSONMatomo { get; set; }
        public string FichierJSONMatomo { get; set; }
        public bool IsTraceInfo { get; set; }
        public bool IsSuppressionTempPrecedent { get; set; }

        public string GetJSONExtension() { return JSONExtension; }
        public void SetJSONExtension(string extensionJSON) { JSONExtension = extensionJSON; }
        public bool GetIsEncryptedJSON() { return IsEncryptedJSON; }
        public void SetIsEncryptedJSON(bool isEncrypted) { IsEncryptedJSON = isEncrypted; }
        public bool GetIsZippedJSON() { return IsZippedJSON; }
        public void SetIsZippedJSON(bool isZipped) { IsZippedJSON = isZipped; }
        public string GetDossierExecutable() { return DossierExecutable; }
        public void SetDossierExecutable(string nomDossierExecutable) { DossierExecutable = nomDossierExecutable; }
        public string GetDossierJSONMatomo() { return DossierJSONMatomo; }
        public void SetDossierJSONMatomo(string nomDossierJSON) { DossierJSONMatomo = nomDossierJSON; }
        public string GetFichierJSONMatomo() { return FichierJSONMatomo; }
        public void SetFichierJSONMatomo(string nomFichierJSON) { FichierJSONMatomo = nomFichierJSON; }
        public bool GetIsTraceInfo() { return IsTraceInfo; }
        public void SetIsTraceInfo(bool isTrace) { IsTraceInfo = isTrace; }
        public bool GetIsSuppressionTempPrecedent() { return IsSuppressionTempPrecedent; }
        public void SetIsSuppressionTempPrecedent(bool isSuppression) { IsSuppressionTempPrecedent = isSuppression; }

        public string GetDossierFichierJSONMatomo()
        {
            return Path.Combine(DossierJSONMatomo, FichierJSONMatomo);
        }

        /// <summary>
        /// Site id sent as idsite with every later hit; an empty one is refused.
        /// </summary>
        public bool SetConfig(string idSite)
        {
            if (string.IsNullOrEmpty(idSite)) return false;
            _MatomoJSON.idsite = idSite;
            return true;
        }

        public string GetConfig()
        {
            return _MatomoJSON.idsite;
        }
        #endregion

        #region Session
        public bool AddRequestJSONStart(string codeApplication, string codeCle, string versionApplication, string langueAplication, string versionNoyau, string versionThales, string materielTopoUtilise)
        {
            _MatomoJSON.SetStart(codeApplication, codeCle, versionApplication, langueAplication, versionNoyau, versionThales, materielTopoUtilise);
            return AddRequestJSON();
        }

        public bool AddRequestJSONSetModule(string module)
        {
            _MatomoJSON.SetModule(module);
            return AddRequestJSON();
        }

        public bool AddRequestJSONSetModuleDetail(string titreModule, string detailModule)
        {
            _MatomoJSON.SetModuleDetail(titreModule, detailModule);
            return AddRequestJSON();
        }

        public bool AddRequestJSONCommande(string groupeDeCommande, string typeAction, string nomAction, int valeurEvenement)
        {
            _MatomoJSON.SetCommande(groupeDeCommande, typeAction, nomAction, valeurEvenement);
            return AddRequestJSON();
        }

        /// <summary>
        /// Ends the session: the end hit is added and the session is written to a new queue file.
        /// With isEnvoiJSON the service is asked to send it now when it runs; otherwise it goes at
        /// the service's next send. The session is then emptied for the next one.
        /// </summary>
        public bool AddRequestJSONEnd(bool isEnvoiJSON)
        {
            _MatomoJSON.SetEnd();
            AddRequestJSON();
            bool isOK = ExportJSONTemp();
            try
            {
                if (isOK && isEnvoiJSON && IsServicePret()) DoSendJSON();
            }
            catch (Exception exc)
            {
                // The file stays queued for the service's next send.
                Tracer("Envoi non demandé : " + exc.Message);
            }
            ClearJSON();
            return isOK;
        }

        public string GetJSONCourant()
        {
            return TelletiaJSON.GetJSONFromObjet(_BulkRequest);
        }

        /// <summary>
        /// Empties the session; the temp file it wrote last is no longer its own.
        /// </summary>
        public bool ClearJSON()
        {
            _BulkRequest = new MatomoBulkRequest { requests = new List<string>() };
            _DernierFichierTemp = null;
            return true;
        }

        /// <summary>
        /// Adds the current hit as "?" + its query string, values escaped and null values empty.
        /// </summary>
        private bool AddRequestJSON()
        {
            NameValueCollection collection = _MatomoJSON.GetNameValueCollection();
            string requete = "?" + string.Join("&", collection.AllKeys.Select(cle => cle + "=" + Uri.EscapeDataString(collection[cle] ?? string.Empty)));
            _BulkRequest.requests.Add(requete);
            Tracer("Requête ajoutée : " + requete);
            return true;
        }
        #endregion

        #region Fichiers
        public bool ExportJSON()
        {
            return ExportJSONFichier(GetDossierFichierJSONMatomo());
        }

        public bool ExportJSONFichier(string nomFichierJSON)
        {
            return EcrireFichierJSON(nomFichierJSON, GetJSONCourant());
        }

        /// <summary>
        /// Writes the session to a new file of its own, "name_timestamp" + JSONExtension, in
        /// DossierJSONMatomo. With IsSuppressionTempPrecedent the temp file this session wrote
        /// before goes first, since the new one holds its requests too.
        /// </summary>
        public bool ExportJSONTemp()
        {
            if (IsSuppressionTempPrecedent && File.Exists(_DernierFichierTemp))
                File.Delete(_DernierFichierTemp);
            string nomFichierTemp = Path.Combine(DossierJSONMatomo, string.Format("{0}_{1:yyyyMMdd_HHmmss_fffffff}{2}", Path.GetFileNameWithoutExtension(FichierJSONMatomo), DateTime.Now, JSONExtension));
            bool isOK = ExportJSONFichier(nomFichierTemp);
            if (isOK) _DernierFichierTemp = nomFichierTemp;
            return isOK;
        }

        /// <summary>
        /// Merges the requests of every temp file of DossierJSONMatomo into the export file, with
        /// those already there, then deletes them. A temp file that cannot be read stays.
        /// </summary>
        public bool ExportAllJSONTemp()
        {
            string nomFichierExport = GetDossierFichierJSONMatomo();
            List<string> requetes = new List<string>();
            if (File.Exists(nomFichierExport)) requetes.AddRange(LireRequetes(nomFichierExport));
            string[] fichiersTemp = Directory.Exists(DossierJSONMatomo) ? Directory.GetFiles(DossierJSONMatomo, Path.GetFileNameWithoutExtension(FichierJSONMatomo) + "_*" + JSONExtension) : new string[0];
            List<string> fichiersLus = new List<string>();
            foreach (string fichierTemp in fichiersTemp)
            {
                List<string> requetesTemp = LireRequetes(fichierTemp);
                if (requetesTemp == null) continue;
                requetes.AddRange(requetesTemp);
                fichiersLus.Add(fichierTemp);
            }
            bool isOK = EcrireFichierJSON(nomFichierExport, TelletiaJSON.GetJSONFromObjet(new MatomoBulkRequest { requests = requetes }));
            if (isOK) fichiersLus.ForEach(File.Delete);
            return isOK && fichiersLus.Count == fichiersTemp.Length;
        }

        /// <summary>
        /// Writes the session's JSON in clear, laid out, beside the export file with the extension
        /// ".dump", which is not a queue file.
        /// </summary>
        public bool DumpJSON()
        {
            string nomFichierDump = Path.ChangeExtension(GetDossierFichierJSONMatomo(), ".dump");
            Directory.CreateDirectory(Path.GetDirectoryName(nomFichierDump));
            File.WriteAllText(nomFichierDump, TelletiaJSON.FormatJson(GetJSONCourant()));
            Tracer("Fichier écrit : " + nomFichierDump);
            return File.Exists(nomFichierDump);
        }

        /// <summary>
        /// The clear JSON of a queue file: decrypted, then unzipped, per the flags.
        /// </summary>
        public string GetJSONFromFichier(string nomFichierJSON)
        {
            string contenu = File.ReadAllText(nomFichierJSON);
            if (IsEncryptedJSON) contenu = TelletiaCrypto.Decrypte(contenu, MOT_DE_PASSE_JSON);
            if (IsZippedJSON) contenu = TelletiaZip.GetStringFromZipString(contenu);
            return contenu;
        }

        public string GetDernierJSONEnvoye()
        {
            return _DernierJSONEnvoye;
        }

        public string GetDernierFichierJSONEnvoye()
        {
            return _DernierFichierJSONEnvoye;
        }

        /// <summary>
        /// Writes clear JSON to a queue file, zipped then encrypted per the flags, and remembers it
        /// as the last sent.
        /// </summary>
        private bool EcrireFichierJSON(string nomFichierJSON, string chaineJSON)
        {
            string contenu = chaineJSON;
            if (IsZippedJSON) contenu = TelletiaZip.GetZipStringFromString(contenu);
            if (IsEncryptedJSON) contenu = TelletiaCrypto.Encrypte(contenu, MOT_DE_PASSE_JSON);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(nomFichierJSON)));
            File.WriteAllText(nomFichierJSON, contenu);
            _DernierFichierJSONEnvoye = nomFichierJSON;
            _DernierJSONEnvoye = chaineJSON;
            Tracer("Fichier écrit : " + nomFichierJSON);
            return File.Exists(nomFichierJSON);
        }

        /// <summary>
        /// The requests of a queue file, or null when it cannot be read as one.
        /// </summary>
        private List<string> LireRequetes(string nomFichierJSON)
        {
            MatomoBulkRequest bulkRequest = TelletiaJSON.GetObjetFromJSON<MatomoBulkRequest>(GetJSONFromFichier(nomFichierJSON));
            return bulkRequest == null ? null : bulkRequest.requests;
        }

        private void Tracer(string message)
        {
            if (IsTraceInfo) Trace.WriteLine(message, "QuabeTec");
        }
        #endregion

        #region Service
        public bool IsServiceExist()
        {
            string sortie;
            return ExecuterSC("query " + NOM_SERVICE, out sortie) == 0;
        }

        public bool IsServiceRunning()
        {
            return GetEtatService() == "RUNNING";
        }

        public bool IsServicePaused()
        {
            return GetEtatService() == "PAUSED";
        }

        /// <summary>
        /// Ready when it exists and runs: a service that runs exists.
        /// </summary>
        public bool IsServicePret()
        {
            return IsServiceRunning();
        }

        /// <summary>
        /// BINARY_PATH_NAME of "sc.exe qc", or "" when unknown.
        /// </summary>
        public string GetServicePath()
        {
            return LireChampSC("qc", "BINARY_PATH_NAME").Trim('"');
        }

        public bool IsCreateService()
        {
            string sortie;
            string cheminService = Path.Combine(DossierExecutable, "SvcSoMatomo.exe");
            return ExecuterSC(string.Format("create {0} binPath= \"{1}\" start= auto DisplayName= SoMatomo", NOM_SERVICE, cheminService), out sortie) == 0;
        }

        public bool IsDeleteService()
        {
            string sortie;
            return ExecuterSC("delete " + NOM_SERVICE, out sortie) == 0;
        }

        public void DoStartService() { ExecuterCommandeService("start"); }
        public void DoPauseService() { ExecuterCommandeService("pause"); }
        public void DoContinueService() { ExecuterCommandeService("continue"); }
        public void DoStopService() { ExecuterCommandeService("stop"); }

        /// <summary>
        /// Stops the service when it runs, waits until it no longer runs, then starts it.
        /// </summary>
        public void DoRestartService()
        {
            if (IsServiceRunning()) DoStopService();
            for (int i = 0; i < 300 && IsServiceRunning(); i++) Thread.Sleep(100);
            DoStartService();
        }

        public void DoSendJSON() { ExecuterCommandeService(CustomCommands.SendJSON); }
        public void DoDumpINI() { ExecuterCommandeService(CustomCommands.DumpINI); }
        public void DoLoadINI() { ExecuterCommandeService(CustomCommands.LoadINI); }
        public void DoSetIsZippedJSONOn() { ExecuterCommandeService(CustomCommands.SetIsZippedJSONOn); SetIsZippedJSON(true); }
        public void DoSetIsZippedJSONOff() { ExecuterCommandeService(CustomCommands.SetIsZippedJSONOff); SetIsZippedJSON(false); }
        public void DoSetIsEncryptedJSONOn() { ExecuterCommandeService(CustomCommands.SetIsEncryptedJSONOn); SetIsEncryptedJSON(true); }
        public void DoSetIsEncryptedJSONOff() { ExecuterCommandeService(CustomCommands.SetIsEncryptedJSONOff); SetIsEncryptedJSON(false); }
        public void DoSetIsTraceInfoOn() { ExecuterCommandeService(CustomCommands.SetIsTraceInfoOn); SetIsTraceInfo(true); }
        public void DoSetIsTraceInfoOff() { ExecuterCommandeService(CustomCommands.SetIsTraceInfoOff); SetIsTraceInfo(false); }
        public void DoSetIsTraceErrorOn() { ExecuterCommandeService(CustomCommands.SetIsTraceErrorOn); }
        public void DoSetIsTraceErrorOff() { ExecuterCommandeService(CustomCommands.SetIsTraceErrorOff); }

        /// <summary>
        /// The STATE word of "sc.exe query" (RUNNING, PAUSED, STOPPED…), "" when unknown.
        /// </summary>
        private string GetEtatService()
        {
            return LireChampSC("query", "STATE").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? string.Empty;
        }

        private void ExecuterCommandeService(CustomCommands commande)
        {
            ExecuterCommandeService("control", ((int)commande).ToString());
        }

        /// <summary>
        /// Runs "sc.exe commande SvcSoMatomo [argument]"; a refusal of sc.exe is thrown.
        /// </summary>
        private void ExecuterCommandeService(string commande, string argument = null)
        {
            string sortie;
            string arguments = (commande + " " + NOM_SERVICE + " " + argument).TrimEnd();
            if (ExecuterSC(arguments, out sortie) != 0)
                throw new InvalidOperationException("sc.exe " + arguments + " : " + sortie.Trim());
            Tracer("sc.exe " + arguments);
        }

        /// <summary>
        /// Runs sc.exe as an administrator does: no shell, no window, output read, waited for.
        /// </summary>
        private static int ExecuterSC(string arguments, out string sortie)
        {
            ProcessStartInfo infoProcessus = new ProcessStartInfo("sc.exe", arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true
            };
            using (Process processus = Process.Start(infoProcessus))
            {
                sortie = processus.StandardOutput.ReadToEnd();
                processus.WaitForExit();
                return processus.ExitCode;
            }
        }

        /// <summary>
        /// The value after ':' of the line "champ : valeur" that "sc.exe commande SvcSoMatomo"
        /// prints, "" when sc.exe refuses or prints no such line.
        /// </summary>
        private static string LireChampSC(string commande, string champ)
        {
            string sortie;
            if (ExecuterSC(commande + " " + NOM_SERVICE, out sortie) != 0) return string.Empty;
            string ligne = sortie.Split('\r', '\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(champ));
            return ligne == null ? string.Empty : ligne.Substring(ligne.IndexOf(':') + 1).Trim();
        }
        #endregion
    }
}
