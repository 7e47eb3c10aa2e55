// Remplaçant (stand-in) de sc.exe et du gestionnaire de services (Service Control Manager) de Windows,
// pour cette machine où ils manquent et où ServiceController et les installeurs de Mono ne font rien.
// Seul ce qu'appellent la bibliothèque et un administrateur : create, delete, qc, query, start, stop,
// pause, continue et control <128-255>. Inscriptions et états sont dans le dossier "sc" du dossier
// temporaire. "start" lance un processus hôte ("sc.exe host <nom>") qui charge binPath, fait créer les
// services par le Main de l'exe (ServiceBase.RunService, comme mono-service), appelle OnStart, puis
// reçoit les contrôles par une socket de 127.0.0.1 ; SIGTERM y appelle OnShutdown.
// Code de sortie : 0 en cas de succès, sinon le numéro d'erreur de Windows avec son message.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;

namespace ScStandIn
{
    public static class Program
    {
        private static readonly string DossierServices = Path.Combine(Path.GetTempPath(), "sc");
        private static readonly Dictionary<int, string> Erreurs = new Dictionary<int, string>
        {
            { 1052, "The requested control is not valid for this service." },
            { 1053, "The service did not respond to the start or control request in a timely fashion." },
            { 1056, "An instance of the service is already running." },
            { 1060, "The specified service does not exist as an installed service." },
            { 1062, "The service has not been started." },
            { 1073, "The specified service already exists." },
            { 87, "The parameter is incorrect." }
        };
        private static readonly Dictionary<string, int> CodesEtat = new Dictionary<string, int> { { "STOPPED", 1 }, { "START_PENDING", 2 }, { "RUNNING", 4 }, { "PAUSED", 7 } };

        public static int Main(string[] args)
        {
            if (args.Length < 2) return Erreur("", 87);
            string commande = args[0].ToLowerInvariant(), nom = args[1];
            Dictionary<string, string> service = Lire(nom);
            if (commande == "create")
            {
                if (service != null) return Erreur("CreateService", 1073);
                service = new Dictionary<string, string> { { "STATE", "STOPPED" }, { "start=", "demand" }, { "DisplayName=", nom } };
                for (int i = 2; i + 1 < args.Length; i += 2) service[args[i]] = args[i + 1];
                if (!service.ContainsKey("binPath=")) return Erreur("CreateService", 87);
                Ecrire(nom, service);
                Console.WriteLine("[SC] CreateService SUCCESS");
                return 0;
            }
            if (service == null) return Erreur("OpenService", 1060);
            string etat = Etat(service);
            switch (commande)
            {
                case "host":
                    return Heberger(nom, service);
                case "delete":
                    // The registration goes at once, even while a host runs; Windows only marks a
                    // running service for deletion and removes it once it stops.
                    File.Delete(Path.Combine(DossierServices, nom));
                    Console.WriteLine("[SC] DeleteService SUCCESS");
                    return 0;
                case "qc":
                    // Only four fields are printed, where sc.exe qc also prints TYPE,
                    // ERROR_CONTROL, LOAD_ORDER_GROUP, TAG, DEPENDENCIES and SERVICE_START_NAME.
                    Console.WriteLine("[SC] QueryServiceConfig SUCCESS\n\nSERVICE_NAME: {0}\n        START_TYPE         : {1}\n        BINARY_PATH_NAME   : {2}\n        DISPLAY_NAME       : {3}",
                        nom, service["start="].ToLowerInvariant() == "auto" ? "2   AUTO_START" : "3   DEMAND_START", service["binPath="], service["DisplayName="]);
                    return 0;
                case "query":
                    AfficherEtat(nom, etat);
                    return 0;
                case "start":
                    if (etat != "STOPPED") return Erreur("StartService", 1056);
                    service["STATE"] = "START_PENDING";
                    Ecrire(nom, service);
                    string exe = Assembly.GetExecutingAssembly().Location;
                    Process hote = Process.Start(new ProcessStartInfo(exe, "host " + nom) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true });
                    for (int i = 0; i < 300 && !hote.HasExited && Etat(Lire(nom)) == "START_PENDING"; i++) Thread.Sleep(100);
                    service = Lire(nom);
                    etat = Etat(service);
                    if (etat != "RUNNING")
                    {
                        service["STATE"] = "STOPPED";
                        Ecrire(nom, service);
                        return Erreur("StartService", 1053);
                    }
                    AfficherEtat(nom, etat);
                    return 0;
                default:
                    if (etat == "STOPPED") return Erreur("ControlService", 1062);
                    string reponse = EnvoyerControle(service, string.Join(" ", args.Skip(2).Prepend(commande)));
                    if (reponse.StartsWith("ERREUR ")) return Erreur("ControlService", int.Parse(reponse.Substring(7)));
                    AfficherEtat(nom, reponse);
                    return 0;
            }
        }

        private static int Erreur(string fonction, int code)
        {
            Console.WriteLine("[SC] {0} FAILED {1}:\n\n{2}", fonction, code, Erreurs[code]);
            return code;
        }

        private static void AfficherEtat(string nom, string etat)
        {
            // Only TYPE and STATE are printed; sc.exe query also prints the accepted controls,
            // WIN32_EXIT_CODE, SERVICE_EXIT_CODE, CHECKPOINT and WAIT_HINT.
            Console.WriteLine("\nSERVICE_NAME: {0}\n        TYPE               : 10  WIN32_OWN_PROCESS\n        STATE              : {1}  {2}", nom, CodesEtat[etat], etat);
        }

        /// <summary>
        /// L'inscription du service (clé=valeur par ligne), ou null s'il n'est pas inscrit.
        /// </summary>
        private static Dictionary<string, string> Lire(string nom)
        {
            string fichier = Path.Combine(DossierServices, nom);
            if (!File.Exists(fichier)) return null;
            return File.ReadAllLines(fichier).Select(l => l.Split(new[] { '\t' }, 2)).ToDictionary(p => p[0], p => p[1]);
        }

        private static void Ecrire(string nom, Dictionary<string, string> service)
        {
            Directory.CreateDirectory(DossierServices);
            string fichier = Path.Combine(DossierServices, nom);
            File.WriteAllLines(fichier + ".tmp", service.Select(p => p.Key + "\t" + p.Value));
            if (File.Exists(fichier)) File.Delete(fichier);
            File.Move(fichier + ".tmp", fichier);
        }

        /// <summary>
        /// L'état inscrit ; un hôte qui n'existe plus laisse le service arrêté.
        /// </summary>
        private static string Etat(Dictionary<string, string> service)
        {
            string pid;
            if (service["STATE"] == "STOPPED" || !service.TryGetValue("PID", out pid)) return service["STATE"];
            try
            {
                return Process.GetProcessById(int.Parse(pid)).HasExited ? "STOPPED" : service["STATE"];
            }
            catch (ArgumentException)
            {
                return "STOPPED";
            }
        }

        private static string EnvoyerControle(Dictionary<string, string> service, string controle)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", int.Parse(service["PORT"])))
            using (StreamReader lecteur = new StreamReader(client.GetStream()))
            using (StreamWriter ecrivain = new StreamWriter(client.GetStream()) { AutoFlush = true })
            {
                ecrivain.WriteLine(controle);
                return lecteur.ReadLine();
            }
        }

        #region Hôte du service
        private static ServiceBase[] _Services;
        private static readonly object _Verrou = new object();

        private static void RecevoirServices(ServiceBase[] services)
        {
            _Services = services;
        }

        private static object Appeler(ServiceBase service, string methode, params object[] arguments)
        {
            return typeof(ServiceBase).GetMethod(methode, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, arguments);
        }

        /// <summary>
        /// Le processus hôte : le Main de l'exe crée les services, OnStart, puis les contrôles un à un.
        /// </summary>
        private static int Heberger(string nom, Dictionary<string, string> inscription)
        {
            string journal = Path.Combine(DossierServices, nom + ".host.log");
            StreamWriter sortie = new StreamWriter(journal, true) { AutoFlush = true };
            Console.SetOut(sortie);
            Console.SetError(sortie);
            string binPath = inscription["binPath="].Trim('"');
            FieldInfo champ = typeof(ServiceBase).GetField("RunService", BindingFlags.Static | BindingFlags.NonPublic);
            champ.SetValue(null, Delegate.CreateDelegate(champ.FieldType, typeof(Program).GetMethod("RecevoirServices", BindingFlags.Static | BindingFlags.NonPublic)));
            MethodInfo main = Assembly.LoadFrom(binPath).EntryPoint;
            main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { new string[0] });
            ServiceBase service = _Services.Single(s => s.ServiceName == nom);

            TcpListener ecoute = new TcpListener(IPAddress.Loopback, 0);
            ecoute.Start();
            Appeler(service, "OnStart", new object[] { new string[0] });
            inscription["PID"] = Process.GetCurrentProcess().Id.ToString();
            inscription["PORT"] = ((IPEndPoint)ecoute.LocalEndpoint).Port.ToString();
            inscription["STATE"] = "RUNNING";
            Ecrire(nom, inscription);

            new Thread(() =>
            {
                UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGTERM) });
                lock (_Verrou)
                {
                    // SIGTERM to the host stands in for system shutdown here; Windows calls
                    // OnShutdown only when the system shuts down, not when the service process is
                    // ended.
                    if (service.CanShutdown) Appeler(service, "OnShutdown");
                    inscription["STATE"] = "STOPPED";
                    Ecrire(nom, inscription);
                    Environment.Exit(0);
                }
            }) { IsBackground = true }.Start();

            while (true)
            {
                using (TcpClient client = ecoute.AcceptTcpClient())
                using (StreamReader lecteur = new StreamReader(client.GetStream()))
                using (StreamWriter ecrivain = new StreamWriter(client.GetStream()) { AutoFlush = true })
                {
                    string[] controle = (lecteur.ReadLine() ?? string.Empty).Split(' ');
                    lock (_Verrou)
                    {
                        string etat = inscription["STATE"], reponse;
                        try
                        {
                            reponse = Controler(service, controle, etat);
                        }
                        catch (Exception ex)
                        {
                            Console.Error.WriteLine(ex);
                            reponse = "ERREUR 1053";
                        }
                        if (!reponse.StartsWith("ERREUR "))
                        {
                            inscription["STATE"] = reponse;
                            Ecrire(nom, inscription);
                        }
                        ecrivain.WriteLine(reponse);
                        if (reponse == "STOPPED") return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Un contrôle livré au service ; le nouvel état, ou "ERREUR code".
        /// </summary>
        private static string Controler(ServiceBase service, string[] controle, string etat)
        {
            int code;
            switch (controle[0])
            {
                case "stop":
                    // OnStop is called even when CanStop is false; Windows refuses the stop
                    // control with error 1052 for such a service.
                    Appeler(service, "OnStop");
                    return "STOPPED";
                case "pause":
                case "continue":
                    if (!service.CanPauseAndContinue) return "ERREUR 1052";
                    Appeler(service, controle[0] == "pause" ? "OnPause" : "OnContinue");
                    return controle[0] == "pause" ? "PAUSED" : "RUNNING";
                case "control":
                    if (controle.Length < 2 || !int.TryParse(controle[1], out code) || code < 128 || code > 255) return "ERREUR 87";
                    Appeler(service, "OnCustomCommand", code);
                    return etat;
                default:
                    return "ERREUR 87";
            }
        }
        #endregion
    }
}
