/*
 * These tests run the service's protected start, stop, pause, continue, shutdown and
 * custom-command handlers against a local matomo.exe process that records each request it receives
 * in a journal file. Each test instance rewrites the INI beside the service assembly, deletes the
 * service log and gets a new folder. The library queues session files in that folder, and the
 * service sends them to the URL named in the INI. Assertions read the pending *.json files, the
 * server journal, the INI the service writes back, and the log. The server fixture is shared by
 * every test in the class, and each test stops the service in Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using QuabeTec;
using Xunit;

namespace QuabeTec.Tests
{
    /// <summary>
    /// Le remplaçant du serveur Matomo, lancé sur un port libre de localhost, et son journal.
    /// </summary>
    public sealed class ServeurMatomo : IDisposable
    {
        public readonly string URL;
        /// <summary>
        /// A GUID makes the journal name unique per fixture. Its temp subfolder is created in the
        /// constructor before the process starts.
        /// </summary>
        public readonly string Journal = Path.Combine(Path.GetTempPath(), "SoMatomoTests", Guid.NewGuid().ToString("N") + ".journal");
        private readonly Process _Processus;

        public ServeurMatomo()
        {
            URL = "http://localhost:" + PortLibre() + "/";
            Directory.CreateDirectory(Path.GetDirectoryName(Journal));
            string exe = Path.Combine(Path.GetDirectoryName(typeof(ServeurMatomo).Assembly.Location), "matomo.exe");
            // The process receives the URL and the quoted journal path as arguments. Standard
            // output is redirected so the constructor can read from it.
            _Processus = Process.Start(new ProcessStartInfo(exe, URL + " \"" + Journal + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // Reading one line blocks until the process has written it, so no test runs before
            // that point.
            _Processus.StandardOutput.ReadLine();
        }

        public static int PortLibre()
        {
            // Binding to port 0 lets the system choose a free port. Stopping the listener releases
            // the port so its number can be handed out. The tests also use it to build a URL where
            // nothing listens.
            TcpListener ecoute = new TcpListener(IPAddress.Loopback, 0);
            ecoute.Start();
            int port = ((IPEndPoint)ecoute.LocalEndpoint).Port;
            ecoute.Stop();
            return port;
        }

        public string[] Lignes()
        {
            // Returns an empty array until the server has written its journal.
            return File.Exists(Journal) ? File.ReadAllLines(Journal) : new string[0];
        }

        public void Dispose()
        {
            _Processus.Kill();
        }
    }

    /// <summary>
    /// Le service tel que Program.Main le crée, ses gestionnaires appelés comme par le gestionnaire
    /// de services.
    /// </summary>
    public class ServiceEssai : SvcSoMatomo.SvcSoMatomo
    {
        /// <summary>
        /// OnStart gets an empty argument array, as a start without parameters would.
        /// </summary>
        public void Demarrer() { OnStart(new string[0]); }
        public void Arreter() { OnStop(); }
        public void Suspendre() { OnPause(); }
        public void Reprendre() { OnContinue(); }
        public void Eteindre() { OnShutdown(); }
        public void Commande(int commande) { OnCustomCommand(commande); }
    }

    /// <summary>
    /// Cycle de vie, envoi, commandes, INI et traces : le service envoie au remplaçant de Matomo les
    /// fichiers que la bibliothèque met dans la file d'attente.
    /// </summary>
    public class ServiceTests : IClassFixture<ServeurMatomo>, IDisposable
    {
        /// <summary>
        /// The INI and log sit beside the service assembly, so all tests share them, and the
        /// constructor rewrites the INI each time.
        /// </summary>
        public static readonly string DossierService = Path.GetDirectoryName(typeof(SvcSoMatomo.SvcSoMatomo).Assembly.Location);
        public static readonly string FichierINI = Path.Combine(DossierService, "SvcSoMatomo.ini");
        public static readonly string FichierLog = Path.Combine(DossierService, "SvcSoMatomo.log");
        private readonly ServeurMatomo _Serveur;
        private readonly string _Dossier;
        private readonly ServiceEssai _Service = new ServiceEssai();

        public ServiceTests(ServeurMatomo serveur)
        {
            _Serveur = serveur;
            _Dossier = BibliothequeTests.NouveauDossier();
            // Deleting the log means each test's assertions see only the traces written during
            // that test.
            File.Delete(FichierLog);
            // IsTraceInfo=1 makes Info lines appear. The life-cycle test depends on them for its
            // Start, Pause and other entries.
            EcrireINI(_Serveur.URL + "matomo.php", _Dossier, "IsTraceInfo=1");
        }

        public void Dispose()
        {
            _Service.Arreter();
        }

        internal static void EcrireINI(string url, string dossierJSON, params string[] autresCles)
        {
            // Extra keys follow the four base keys. For example, EcrireINI(url, dir,
            // "IsTraceError=0") writes five lines.
            File.WriteAllLines(FichierINI, new[] { "[Matomo]", "URL=" + url, "DossierJSON=" + dossierJSON, "IntervalleEnvoi=3600" }.Concat(autresCles));
        }

        /// <summary>
        /// Une session de la bibliothèque, fermée sans demande d'envoi : un fichier dans la file.
        /// </summary>
        internal static void Session(string titre)
        {
            DLLMatomo.DLLMatomo_AddRequestJSONSetTitreEntier(titre);
            // Zero is the success value the library returns when the session file is written to
            // the queue.
            Assert.Equal(0, DLLMatomo.DLLMatomo_AddRequestJSONEndSansEnvoiJSON());
        }

        private string[] FichiersEnAttente()
        {
            return Directory.GetFiles(_Dossier, "*.json");
        }

        internal static string Log()
        {
            return File.Exists(FichierLog) ? File.ReadAllText(FichierLog) : string.Empty;
        }

        [Fact]
        public void CycleDeVie_EnvoieAuDemarrage_RienEnPause_PuisALaReprise()
        {
            Session("Premier");
            _Service.Demarrer();
            Assert.Empty(FichiersEnAttente());
            Assert.Contains(_Serveur.Lignes(), l => l.Contains("&url=Premier&"));

            _Service.Suspendre();
            Session("Second");
            _Service.Commande((int)CustomCommands.SendJSON);
            Assert.Single(FichiersEnAttente());
            _Service.Reprendre();
            Assert.Empty(FichiersEnAttente());
            Assert.Contains(_Serveur.Lignes(), l => l.Contains("&url=Second&"));

            // Stopping writes the counters to the INI: two files and four requests for the two
            // sessions, plus today's date.
            _Service.Arreter();
            string ini = File.ReadAllText(FichierINI);
            Assert.Contains("NbFichiersEnvoyes=2", ini);
            Assert.Contains("NbRequetesEnvoyees=4", ini);
            Assert.Contains("DateDernierEnvoi=" + DateTime.Now.ToString("yyyy-MM-dd"), ini);
            _Service.Demarrer();
            _Service.Eteindre();
            // The last space-separated word of each log line is the handler's name, listed in call
            // order.
            Assert.Equal(new[] { "Start", "Pause", "Continue", "Stop", "Start", "Shutdown" },
                File.ReadAllLines(FichierLog).Select(l => l.Split(' ').Last()).ToArray());
        }

        [Fact]
        public void Commandes_ZippeEtChiffre_LeServiceLitLesFichiersDeLaBibliotheque()
        {
            _Service.Demarrer();
            // The library zips and encrypts while the service still expects plain files, so it
            // fails to deserialise and the file stays queued.
            DLLMatomo.DLLMatomo_SetIsZippedJSON(true);
            DLLMatomo.DLLMatomo_SetIsEncryptedJSON(true);
            Session("Chiffre");
            _Service.Commande((int)CustomCommands.SendJSON);
            Assert.Single(FichiersEnAttente());
            Assert.Contains("Erreur DeserialisingJSON", Log());

            // Once the service is told the files are zipped and encrypted, the same file is read
            // and sent.
            _Service.Commande((int)CustomCommands.SetIsZippedJSONOn);
            _Service.Commande((int)CustomCommands.SetIsEncryptedJSONOn);
            _Service.Commande((int)CustomCommands.SendJSON);
            Assert.Empty(FichiersEnAttente());
            Assert.Contains(_Serveur.Lignes(), l => l.Contains("&url=Chiffre&"));

            // DumpINI writes the service's current settings to the INI.
            _Service.Commande((int)CustomCommands.DumpINI);
            Assert.Contains("IsEncryptedJSON=1", File.ReadAllText(FichierINI));
            _Service.Commande((int)CustomCommands.SetIsZippedJSONOff);
            _Service.Commande((int)CustomCommands.SetIsEncryptedJSONOff);
            // The library flags are switched back so later sessions, in this test and others,
            // write plain files.
            DLLMatomo.DLLMatomo_SetIsZippedJSON(false);
            DLLMatomo.DLLMatomo_SetIsEncryptedJSON(false);
            Session("Clair");
            _Service.Commande((int)CustomCommands.SendJSON);
            Assert.Empty(FichiersEnAttente());
            Assert.Contains("Info IsZippedJSONOff", Log());
            Assert.Contains("Info IsEncryptedJSONOff", Log());
        }

        [Fact]
        public void INI_ChargeeParCommande_EtValeursParDefautSansFichier()
        {
            _Service.Demarrer();
            // Nothing listens on this port and error tracing is off, so the send fails without
            // logging an error.
            EcrireINI("http://localhost:" + ServeurMatomo.PortLibre() + "/matomo.php", _Dossier, "IsTraceError=0");
            _Service.Commande((int)CustomCommands.LoadINI);
            Session("Refuse");
            _Service.Commande((int)CustomCommands.SendJSON);
            Assert.Single(FichiersEnAttente());
            Assert.DoesNotContain("Erreur", Log());

            // Without an INI, LoadINI falls back to defaults, which DumpINI then shows.
            // NbErreurs=1 counts the failed send above.
            File.Delete(FichierINI);
            _Service.Commande((int)CustomCommands.LoadINI);
            _Service.Commande((int)CustomCommands.DumpINI);
            string ini = File.ReadAllText(FichierINI);
            Assert.Contains("URL=http://localhost:8080/matomo.php", ini);
            Assert.Contains("DossierJSON=JSON", ini);
            Assert.Contains("IsTraceError=1", ini);
            Assert.Contains("IntervalleEnvoi=60", ini);
            Assert.Contains("NbErreurs=1", ini);
        }

        [Fact]
        public void Traces_LesCommandesAllumentEtEteignentInfosEtErreurs()
        {
            // The JSON folder does not exist, and this INI omits IsTraceInfo, so only the error is
            // logged.
            EcrireINI(_Serveur.URL + "matomo.php", Path.Combine(_Dossier, "absent"));
            _Service.Demarrer();
            _Service.Commande((int)CustomCommands.SendJSON);
            Assert.Contains("Erreur PathNotExist", Log());
            Assert.DoesNotContain("Info", Log());

            _Service.Commande((int)CustomCommands.SetIsTraceInfoOn);
            _Service.Commande((int)CustomCommands.SetIsTraceErrorOff);
            _Service.Commande((int)CustomCommands.SetIsTraceInfoOff);
            _Service.Commande((int)CustomCommands.SendJSON);
            _Service.Commande((int)CustomCommands.SetIsTraceErrorOn);
            string[] lignes = File.ReadAllLines(FichierLog);
            // The third field is the level. Two errors come from the first send, then three Info
            // lines from commands issued while info tracing is on. The last of these is
            // IsTraceInfoOff, and the send with errors off adds nothing.
            Assert.Equal(new[] { "Erreur", "Erreur", "Info", "Info", "Info" }, lignes.Select(l => l.Split(' ')[2]).ToArray());
            Assert.EndsWith("IsTraceInfoOff", lignes[4]);
        }

        [Fact]
        public void Erreurs_ServeurArreteEtFichierNonJSON_LesFichiersRestentEtSontComptes()
        {
            // A queued session and a file that is not JSON both stay in the folder, and each logs
            // its own error.
            EcrireINI("http://localhost:" + ServeurMatomo.PortLibre() + "/matomo.php", _Dossier);
            Session("SansServeur");
            File.WriteAllText(Path.Combine(_Dossier, "abime.json"), "pas du JSON");
            _Service.Demarrer();
            _Service.Commande((int)CustomCommands.SendJSON);
            Assert.Equal(2, FichiersEnAttente().Length);
            Assert.Contains("Erreur HTTPResponse", Log());
            Assert.Contains("Erreur DeserialisingJSON", Log());

            // With the recorded server reachable, the session is sent, and only the damaged file
            // remains.
            EcrireINI(_Serveur.URL + "matomo.php", _Dossier);
            _Service.Commande((int)CustomCommands.LoadINI);
            _Service.Commande((int)CustomCommands.SendJSON);
            Assert.Equal(new[] { Path.Combine(_Dossier, "abime.json") }, FichiersEnAttente());
            Assert.Contains(_Serveur.Lignes(), l => l.Contains("&url=SansServeur&"));
        }
    }
}
