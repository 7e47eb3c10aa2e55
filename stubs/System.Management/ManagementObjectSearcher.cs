// Remplaçant (stand-in) de WMI (System.Management) pour les machines sans Windows : le System.Management
// de Mono lève NotImplementedException. Seuls les membres qu'appelle MatomoJSONClass sont là, et seules
// ses quatre requêtes ont une réponse, lue sur cette machine (Environment, /proc, /sys).
namespace System.Management
{
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class ManagementObject
    {
        private readonly Dictionary<string, object> _Proprietes;

        public ManagementObject(Dictionary<string, object> proprietes)
        {
            _Proprietes = proprietes;
        }

        /// <summary>
        /// An unknown property name gives null in this stub, where System.Management throws a
        /// ManagementException.
        /// </summary>
        public object this[string nomPropriete]
        {
            get
            {
                object valeur;
                _Proprietes.TryGetValue(nomPropriete, out valeur);
                return valeur;
            }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> _Objets;

        public ManagementObjectCollection(List<ManagementObject> objets)
        {
            _Objets = objets;
        }

        public IEnumerator GetEnumerator()
        {
            return _Objets.GetEnumerator();
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _Requete;

        public ManagementObjectSearcher(string requete)
        {
            _Requete = requete;
        }

        /// <summary>
        /// Répond selon la classe nommée après FROM ; une classe inconnue donne une collection vide.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            // Only the class after FROM counts here: the SELECT list is ignored, and a WHERE
            // clause stays in the class name, so such a query falls to the empty default instead
            // of being filtered as WMI would.
            string classe = _Requete.Substring(_Requete.IndexOf(" FROM ", StringComparison.OrdinalIgnoreCase) + 6).Trim();
            List<ManagementObject> objets = new List<ManagementObject>();
            switch (classe.ToUpperInvariant())
            {
                case "WIN32_OPERATINGSYSTEM":
                    Version version = Environment.OSVersion.Version;
                    objets.Add(new ManagementObject(new Dictionary<string, object> {
                        { "Version", version.ToString() }, { "BuildNumber", version.Build.ToString() } }));
                    break;
                case "WIN32_VIDEOCONTROLLER":
                    // Caption is the DRM driver and PCI id here, not the adapter name that
                    // Win32_VideoController gives.
                    objets.AddRange(GetCartesGraphiques().Select(nom => new ManagementObject(new Dictionary<string, object> { { "Caption", nom } })));
                    break;
                case "WIN32_DISPLAYCONFIGURATION":
                    objets.AddRange(GetCartesGraphiques().Select(nom => new ManagementObject(new Dictionary<string, object> { { "Description", nom } })));
                    break;
                case "WIN32_COMPUTERSYSTEM":
                    objets.Add(new ManagementObject(new Dictionary<string, object> { { "TotalPhysicalMemory", GetMemoireTotale() } }));
                    break;
            }
            return new ManagementObjectCollection(objets);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Une carte par /sys/class/drm/cardN : son pilote et son identifiant PCI lus dans device/uevent.
        /// </summary>
        private static List<string> GetCartesGraphiques()
        {
            List<string> cartes = new List<string>();
            const string dossierDRM = "/sys/class/drm";
            if (!Directory.Exists(dossierDRM)) return cartes;
            foreach (string dossierCarte in Directory.GetDirectories(dossierDRM, "card*").Where(d => !Path.GetFileName(d).Contains("-")).OrderBy(d => d))
            {
                string fichierUevent = Path.Combine(dossierCarte, "device", "uevent");
                if (!File.Exists(fichierUevent)) continue;
                Dictionary<string, string> valeurs = File.ReadAllLines(fichierUevent).Where(l => l.Contains("="))
                    .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
                string pilote, idPCI;
                valeurs.TryGetValue("DRIVER", out pilote);
                valeurs.TryGetValue("PCI_ID", out idPCI);
                string nom = string.Join(" ", new[] { pilote, idPCI }.Where(v => !string.IsNullOrEmpty(v)));
                if (!string.IsNullOrEmpty(nom)) cartes.Add(nom);
            }
            return cartes;
        }

        /// <summary>
        /// MemTotal de /proc/meminfo (en ko) converti en octets, 0 si illisible.
        /// </summary>
        private static UInt64 GetMemoireTotale()
        {
            const string fichierMeminfo = "/proc/meminfo";
            if (!File.Exists(fichierMeminfo)) return 0;
            string ligne = File.ReadAllLines(fichierMeminfo).FirstOrDefault(l => l.StartsWith("MemTotal:"));
            UInt64 kilooctets;
            if (ligne == null || !UInt64.TryParse(ligne.Substring(9).Replace("kB", "").Trim(), out kilooctets)) return 0;
            return kilooctets * 1024;
        }
    }
}
