/*
 * Runs the Windows service end to end. The library creates, starts, pauses and deletes it through
 * sc.exe, and the hosted service sends queued JSON to the HTTP server held by the ServeurMatomo
 * class fixture, one per class. Every test starts from a newly created service with a new queue
 * folder, a new log and an INI pointing at the fixture server; Dispose stops and deletes the
 * service. Checks read the service log, where the last word of each line names the command
 * handled, as well as the dumped INI, the queue folder and the lines the server received.
 */
using System;
using System.IO;
using System.Linq;
using QuabeTec;
using Xunit;

namespace QuabeTec.Tests
{
    /// <summary>
    /// Administration et commandes du service de bout en bout : la bibliothèque pilote le service
    /// par sc.exe (le remplaçant, mis en tête du PATH), le service hébergé envoie au remplaçant de
    /// Matomo.
    /// </summary>
    public class ServiceControleTests : IClassFixture<ServeurMatomo>, IDisposable
    {
        private readonly ServeurMatomo _Serveur;
        private readonly string _Dossier;
        /// <summary>
        /// Shared out target for boolean results, reused by every call.
        /// </summary>
        private bool _Valeur;

        public ServiceControleTests(ServeurMatomo serveur)
        {
            // The test assembly folder goes first in PATH so the sc.exe found there runs first.
            // The StartsWith check keeps the folder from being added again for each new test
            // instance.
            string dossierTests = Path.GetDirectoryName(typeof(ServiceControleTests).Assembly.Location);
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(dossierTests))
                Environment.SetEnvironmentVariable("PATH", dossierTests + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            _Serveur = serveur;
            _Dossier = BibliothequeTests.NouveauDossier();
            // Removes any service left by an earlier test before a new one is created.
            Dispose();
            // Deleting the log lets each test count only its own log lines.
            File.Delete(ServiceTests.FichierLog);
            // Points the service at the fixture server's matomo.php and at this test's queue
            // folder, with info tracing on.
            ServiceTests.EcrireINI(_Serveur.URL + "matomo.php", _Dossier, "IsTraceInfo=1");
            // Creation must report true, so a service still registered shows up as a failure here.
            Assert.Equal(0, DLLMatomo.DLLMatomo_IsCreateService(out _Valeur));
            Assert.True(_Valeur);
        }

        /// <summary>
        /// Arrête et désinscrit le service s'il l'est encore.
        /// </summary>
        public void Dispose()
        {
            // Both results are ignored, so Dispose also works when the service is already gone.
            DLLMatomo.DLLMatomo_DoStopService();
            DLLMatomo.DLLMatomo_IsDeleteService(out _Valeur);
        }

        [Fact]
        public void Administration_CreerDemarrerSuspendreRedemarrerArreterSupprimer()
        {
            string chemin;
            // A second create returns 0 but false, because the service already exists.
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_IsCreateService(out _Valeur));
            Assert.False(_Valeur);
            Assert.Equal(0, DLLMatomo.DLLMatomo_IsServiceExist(out _Valeur));
            Assert.True(_Valeur);
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_GetServicePath(out chemin));
            Assert.Equal(Path.Combine(ServiceTests.DossierService, "SvcSoMatomo.exe"), chemin);
            // Not ready until started, so the call returns -1.
            Assert.Equal(-1, DLLMatomo.DLLMatomo_IsServicePret());

            Assert.Equal(0, DLLMatomo.DLLMatomo_DoStartService());
            // Starting a service that is already running returns -1.
            Assert.Equal(-1, DLLMatomoC.DLLMatomoC_DoStartService());
            DLLMatomoC.DLLMatomoC_IsServiceRunning(out _Valeur);
            Assert.True(_Valeur);
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_IsServicePret());

            Assert.Equal(0, DLLMatomoC.DLLMatomoC_DoPauseService());
            Assert.Equal(0, DLLMatomo.DLLMatomo_IsServicePaused(out _Valeur));
            Assert.True(_Valeur);
            // A paused service is not ready either.
            Assert.Equal(-1, DLLMatomo.DLLMatomo_IsServicePret());
            Assert.Equal(0, DLLMatomo.DLLMatomo_DoContinueService());
            DLLMatomo.DLLMatomo_IsServiceRunning(out _Valeur);
            Assert.True(_Valeur);

            // Restart logs Stop then Start, which is why Stop and Start sit between Continue and
            // the final Stop in the expected list.
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_DoRestartService());
            Assert.Equal(0, DLLMatomo.DLLMatomo_IsServicePret());
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_DoStopService());
            DLLMatomoC.DLLMatomoC_IsServicePaused(out _Valeur);
            Assert.False(_Valeur);
            Assert.Equal(new[] { "Start", "Pause", "Continue", "Stop", "Start", "Stop" },
                File.ReadAllLines(ServiceTests.FichierLog).Select(l => l.Split(' ').Last()).ToArray());

            Assert.Equal(0, DLLMatomoC.DLLMatomoC_IsDeleteService(out _Valeur));
            Assert.True(_Valeur);
            DLLMatomo.DLLMatomo_IsServiceExist(out _Valeur);
            Assert.False(_Valeur);
        }

        [Fact]
        public void Administration_UnServiceAbsentRepondMoinsUnOuFaux()
        {
            // The service is removed first. Commands that need it return -1, and the library flags
            // keep their defaults.
            Dispose();
            string chemin;
            Assert.Equal(-1, DLLMatomo.DLLMatomo_DoStartService());
            Assert.Equal(-1, DLLMatomoC.DLLMatomoC_DoSendJSON());
            Assert.Equal(-1, DLLMatomo.DLLMatomo_DoSetIsZippedJSONOn());
            // The failed zip command leaves the library's zipped flag false.
            Assert.Equal(0, DLLMatomo.DLLMatomo_GetIsZippedJSON(out _Valeur));
            Assert.False(_Valeur);
            Assert.Equal(-1, DLLMatomo.DLLMatomo_GetServicePath(out chemin));
            Assert.Equal("", chemin);
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_IsServiceExist(out _Valeur));
            Assert.False(_Valeur);
            // Deleting an absent service returns 0 with false.
            Assert.Equal(0, DLLMatomo.DLLMatomo_IsDeleteService(out _Valeur));
            Assert.False(_Valeur);
        }

        [Fact]
        public void Commandes_EnvoiINIZipChiffrementEtTraces_ParLeService()
        {
            DLLMatomo.DLLMatomo_DoStartService();
            DLLMatomo.DLLMatomo_AddRequestJSONSetTitreEntier("Envoye");
            // Ending the session hands it to the running service, which sends it to the server;
            // the queue folder is then empty.
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_AddRequestJSONEnd());
            Assert.Contains(_Serveur.Lignes(), l => l.Contains("&url=Envoye&"));
            Assert.Empty(Directory.GetFiles(_Dossier));
            Assert.Equal(0, DLLMatomo.DLLMatomo_DoDumpINI());
            // The dumped INI counts one sent file.
            Assert.Contains("NbFichiersEnvoyes=1", File.ReadAllText(ServiceTests.FichierINI));

            Assert.Equal(0, DLLMatomo.DLLMatomo_DoSetIsZippedJSONOn());
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_DoSetIsEncryptedJSONOn());
            // The service commands also set the library's own flag, which reads back true.
            DLLMatomo.DLLMatomo_GetIsEncryptedJSON(out _Valeur);
            Assert.True(_Valeur);
            DLLMatomo.DLLMatomo_AddRequestJSONSetTitreEntier("Chiffre");
            DLLMatomo.DLLMatomo_AddRequestJSONEnd();
            Assert.Contains(_Serveur.Lignes(), l => l.Contains("&url=Chiffre&"));
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_DoSetIsZippedJSONOff());
            Assert.Equal(0, DLLMatomo.DLLMatomo_DoSetIsEncryptedJSONOff());
            DLLMatomoC.DLLMatomoC_GetIsZippedJSON(out _Valeur);
            Assert.False(_Valeur);

            // Repoints the INI at a free port so the next sends fail, and DoLoadINI makes the
            // running service reread it.
            ServiceTests.EcrireINI("http://localhost:" + ServeurMatomo.PortLibre() + "/matomo.php", _Dossier, "IsTraceInfo=1");
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_DoLoadINI());
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_DoSetIsTraceErrorOff());
            ServiceTests.Session("Refuse");
            Assert.Equal(0, DLLMatomo.DLLMatomo_DoSendJSON());
            // With error tracing off, the failure leaves no Erreur in the log.
            Assert.DoesNotContain("Erreur", ServiceTests.Log());
            Assert.Equal(0, DLLMatomo.DLLMatomo_DoSetIsTraceErrorOn());
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_DoSendJSON());
            // With error tracing on, the log shows the HTTP error, and the unsent file stays in
            // the queue folder.
            Assert.Contains("Erreur HTTPResponse", ServiceTests.Log());
            Assert.Single(Directory.GetFiles(_Dossier));

            Assert.Equal(0, DLLMatomoC.DLLMatomoC_DoSetIsTraceInfoOff());
            // The trace command sent while the service is paused is still handled and logged, as
            // the expected list shows.
            Assert.Equal(0, DLLMatomo.DLLMatomo_DoPauseService());
            Assert.Equal(0, DLLMatomo.DLLMatomo_DoSetIsTraceInfoOn());
            DLLMatomo.DLLMatomo_GetIsTraceInfo(out _Valeur);
            Assert.True(_Valeur);
            // Only Info lines for the Is* commands are kept, in the order they were sent.
            Assert.Equal(new[] { "IsZippedJSONOn", "IsEncryptedJSONOn", "IsZippedJSONOff", "IsEncryptedJSONOff", "IsTraceErrorOff", "IsTraceErrorOn", "IsTraceInfoOff", "IsTraceInfoOn" },
                File.ReadAllLines(ServiceTests.FichierLog).Where(l => l.Contains(" Info Is")).Select(l => l.Split(' ').Last()).ToArray());
            // NouveauDossier does not reset trace info, so it is turned off for later tests.
            DLLMatomo.DLLMatomo_SetIsTraceInfo(false);
        }

        [Fact]
        public void Installation_ProjectInstallerInscritLeServiceSousSonNom()
        {
            // The installer must hold exactly one ServiceInstaller, whose name matches the service
            // class's and whose start mode is Automatic.
            var installeur = new SvcSoMatomo.ProjectInstaller();
            var service = installeur.Installers.OfType<System.ServiceProcess.ServiceInstaller>().Single();
            Assert.Equal(new SvcSoMatomo.SvcSoMatomo().ServiceName, service.ServiceName);
            Assert.Equal(System.ServiceProcess.ServiceStartMode.Automatic, service.StartType);
        }
    }
}
