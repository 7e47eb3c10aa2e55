/*
 * Builds one set of Matomo tracking parameters describing the current Windows user and machine,
 * and turns it into a NameValueCollection keyed by the tracking API's parameter names. The
 * constructor fills defaults from machine facts that are cached lazily: user and machine names, a
 * hashed visitor id, primary screen size, OS version, display adapters, RAM and DirectX version.
 * These are read through Environment, Windows Forms, WMI and the registry. SetStart, SetEnd,
 * SetModule, SetModuleDetail and SetCommande then overwrite the visit, url, event and dimension
 * fields before GetNameValueCollection copies every field out. A cached fact is kept after its
 * first non-empty read, while the per-event fields change with each Set call.
 */
namespace QuabeTec
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.IO.Compression;
    using System.Management;
    using System.Security.Cryptography;
    using System.ServiceProcess;
    using System.Text;

    public class MatomoJSONClass
    {
        /// <summary>
        /// Backing caches for the lazy getters below. Null or empty (zero for _TotalRAM) means "not
        /// read yet", so a lookup that fails and returns null, empty or zero is tried again on the
        /// next access.
        /// </summary>
        private string _GenerateId = null;
        private string _NomUtilisateur = null;
        private string _NomPoste = null;
        private string _ResolutionEcran = null;
        private string _WindowsVersionViaWMI = null;
        private string _NomCarteGraphique = null;
        private UInt64 _TotalRAM = 0;
        private string _DirectXVersion = null;

        #region Propriete chaîne de caractère

        /// <summary>
        /// The lower-case names are the exact query keys that GetNameValueCollection emits, such as
        /// idsite, rec, apiv, _id, uid, res, new_visit, url and the e_c/e_a/e_n/e_v event
        /// parameters of the Matomo tracking API.
        /// </summary>
        public string idsite { get; set; }
        public string rec { get; set; }
        public string apiv { get; set; }
        public string ua { get; set; }
        public string _id { get; set; }
        public string uid { get; set; }
        public string rand { get; set; }
        public string res { get; set; }
        public string new_visit { get; set; }
        public string send_image { get; set; }
        public string dimension1 { get; set; }
        public string dimension2 { get; set; }
        public string dimension3 { get; set; }
        public string dimension4 { get; set; }
        public string dimension5 { get; set; }
        public string dimension6 { get; set; }
        public string dimension7 { get; set; }
        public string dimension8 { get; set; }
        public string dimension9 { get; set; }
        public string dimension10 { get; set; }
        public string dimension11 { get; set; }
        public string url { get; set; }
        public string e_c { get; set; }
        public string e_a { get; set; }
        public string e_n { get; set; }
        public string e_v { get; set; }

        #endregion

        #region Propriete interne calculée pour obtenir UID et Generate_ID
        public string Uid
        {
            // Joins user and machine with a pipe, so user U1 on machine M1 gives "U1|M1". This
            // same string is sent as uid and hashed into GenerateId.
            get { return string.Format("{0}|{1}", NomUtilisateur, NomPoste); }
        }
        public string GenerateId
        {
            get
            {
                // The hash is deterministic, so the same user on the same machine gets the same
                // visitor id in every instance and every run.
                if (string.IsNullOrEmpty(_GenerateId))
                    _GenerateId = GetGenerateId(Uid);
                return _GenerateId;
            }
        }


        public string NomUtilisateur
        {
            get
            {
                if (string.IsNullOrEmpty(_NomUtilisateur))
                    _NomUtilisateur = GetNomUtilisateur();
                return _NomUtilisateur;
            }
        }

        public string NomPoste
        {
            get
            {
                if (string.IsNullOrEmpty(_NomPoste))
                    _NomPoste = GetNomPoste();
                return _NomPoste;
            }
        }

        public string ResolutionEcran
        {
            get
            {
                // GetResolutionEcranPrincipal returns an empty string when reading the primary
                // screen throws, so such a failure is retried on the next read.
                if (string.IsNullOrEmpty(_ResolutionEcran))
                    _ResolutionEcran = GetResolutionEcranPrincipal();
                return _ResolutionEcran;
            }
        }
        public string WindowsVersionViaWMI
        {
            get
            {
                if (string.IsNullOrEmpty(_WindowsVersionViaWMI))
                    _WindowsVersionViaWMI = GetWindowsVersionViaWMI();
                return _WindowsVersionViaWMI;
            }
        }
        public string NomCarteGraphique
        {
            get
            {
                // Joins the distinct adapter descriptions with ';', so two different adapters A
                // and B give "A;B". An empty set gives an empty string, which makes the next read
                // repeat the WMI query.
                if (string.IsNullOrEmpty(_NomCarteGraphique))
                    _NomCarteGraphique = string.Join(";", GetEnsembleDesCartesGraphiques());
                return _NomCarteGraphique;
            }
        }
        public UInt64 TotalRAM
        {
            get
            {
                // Zero doubles as "not read", so when GetTotalRAM fails and returns 0, each access
                // queries WMI again.
                if (_TotalRAM == 0)
                    _TotalRAM = GetTotalRAM();
                return _TotalRAM;
            }
        }

        /// <summary>
        /// Read from the registry on first access, like the other cached getters, and sent as
        /// dimension9.
        /// </summary>
        public string DirectXVersion
        {
            get
            {
                if (string.IsNullOrEmpty(_DirectXVersion))
                    _DirectXVersion = GetDirectXVersion();
                return _DirectXVersion;
            }
            // Replaces the cached value, and null or empty makes the next get read the registry
            // again. InitDefaut has already copied the value into dimension9, so a later set does
            // not change dimension9.
            set
            {
                _DirectXVersion = value;
            }
        }
        #endregion

        #region Date Matomo
        public string GetDatePourMatomo()
        {
            // InvariantCulture keeps the '/' characters as literal slashes instead of the current
            // culture's date separator, giving a four-digit year and two-digit month and day.
            return DateTime.Now.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
        }
        #endregion


        #region init
        /// <summary>
        /// Construction triggers every machine lookup (Environment, Windows Forms, WMI, registry)
        /// through the getters called by InitDefaut.
        /// </summary>
        public MatomoJSONClass() { InitDefaut(); }

        /// <summary>
        /// Resets every tracking field. Calling it again reuses the cached machine facts and clears
        /// whatever SetStart or SetCommande stored earlier.
        /// </summary>
        public void InitDefaut()
        {
            // Generation des valeurs par default
            this.idsite = "-1";
            this.rec = "1";
            this.apiv = "1";
            this.ua = "Windows";
            this.uid = this.Uid;
            this._id = this.GenerateId;
            this.rand = string.Empty;
            this.res = this.ResolutionEcran;
            this.new_visit = "0";
            this.send_image = "1";
            this.dimension1 = string.Empty;
            this.dimension2 = string.Empty;
            this.dimension3 = string.Empty;
            this.dimension4 = string.Empty;
            this.dimension5 = string.Empty;
            this.dimension6 = this.WindowsVersionViaWMI;
            this.dimension7 = this.NomCarteGraphique;
            // Example: 8589934592 bytes of RAM is divided by 1024 three times to 8, giving "8 Go".
            this.dimension8 = MatomoJSONClass.FormatBytes(this.TotalRAM);
            this.dimension9 = this.DirectXVersion;
            this.dimension10 = string.Empty;
            this.dimension11 = string.Empty;
            this.url = string.Empty;
            this.e_c = string.Empty;
            this.e_a = string.Empty;
            this.e_n = string.Empty;
            this.e_v = string.Empty;
        }

        /// <summary>
        /// Marks a new visit and stores the application descriptors in dimensions 1 to 5, 10 and
        /// 11. The e_c, e_a, e_n and e_v fields are left as they were, so event values from an
        /// earlier SetCommande stay in place.
        /// </summary>
        public void SetStart(string codeApplication, string codeCle, string versionApplication, string langueAplication, string versionNoyau, string versionThales, string materielTopoUtilise)
        {
            this.new_visit = "1";
            this.url = string.Format("Session://start/{0}", GetDatePourMatomo());
            this.dimension1 = codeApplication;
            this.dimension2 = codeCle;
            this.dimension3 = versionApplication;
            this.dimension4 = langueAplication;
            this.dimension5 = versionNoyau;
            this.dimension10 = versionThales;
            this.dimension11 = materielTopoUtilise;
        }

        /// <summary>
        /// Clears the event fields but keeps the dimensions set by SetStart, so the end record
        /// carries the same application descriptors.
        /// </summary>
        public void SetEnd()
        {
            this.new_visit = "0";
            this.url = string.Format("Session://end/{0}", GetDatePourMatomo());
            this.e_c = string.Empty;
            this.e_a = string.Empty;
            this.e_n = string.Empty;
            this.e_v = string.Empty;
        }

        public void SetModule(string module)
        {
            this.new_visit = "0";
            this.url = module;
            this.e_c = string.Empty;
            this.e_a = string.Empty;
            this.e_n = string.Empty;
            this.e_v = string.Empty;
        }

        public void SetModuleDetail(string titreModule, string detailModule)
        {
            this.new_visit = "0";
            this.url = string.Format("{0}://{1}", titreModule, detailModule);
            this.e_c = string.Empty;
            this.e_a = string.Empty;
            this.e_n = string.Empty;
            this.e_v = string.Empty;
        }

        /// <summary>
        /// Records an event instead of a page view: url is emptied and the event fields are set.
        /// </summary>
        public void SetCommande(string groupeDeCommande, string typeAction, string nomAction = null, int valeurEvenement = 0)
        {
            this.new_visit = "0";
            this.url = string.Empty;
            this.e_c = groupeDeCommande;
            this.e_a = typeAction;
            // With the default null nomAction, e_n stays null and appears as a null value in the
            // collection.
            this.e_n = nomAction;
            // The default valeurEvenement of 0 is sent as "0", never as an empty string.
            this.e_v = valeurEvenement.ToString();
        }
        #endregion

        #region Outils GET pour identification
        // Méthodes pour obtenir les différentes composantes de l'UID
        private static string GetNomUtilisateur()
        {
            return Environment.UserName;
        }

        private static string GetNomPoste()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the string with SHA-256 and writes the 32 bytes as 64
        /// lowercase hex digits.
        /// </summary>
        private static string GetGenerateId(string chaine)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(chaine));
                StringBuilder builder = new StringBuilder();
                foreach (byte b in hashBytes)
                {
                    builder.Append(b.ToString("x2"));
                }
                // Keeps the first 16 hex digits, which are the first 8 hash bytes. This matches
                // the 16-hex-character visitor id that Matomo expects in _id.
                return builder.ToString().Substring(0, 16);
            }
        }

        /// <summary>
        /// Lists the bounds of every screen, joined by ';', so two monitors give something like
        /// "1920x1080;1280x1024".
        /// </summary>
        private static string GetResolutionEcran()
        {
            string res = string.Empty;
            foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
            {
                // The separator is added only before the second and later entries, so no leading
                // ';' appears.
                if (!string.IsNullOrEmpty(res))
                    res += ";";
                res += $"{screen.Bounds.Width}x{screen.Bounds.Height}";
            }

            return res;
        }

        /// <summary>
        /// Returns width x height of the primary screen's bounds, for example "1920x1080". Any
        /// exception is swallowed and yields an empty string.
        /// </summary>
        private static string GetResolutionEcranPrincipal()
        {
            string res = string.Empty;
            // Obtenir la résolution de l'écran principal
            try
            {
                System.Windows.Forms.Screen primaryScreen = System.Windows.Forms.Screen.PrimaryScreen;
                int width = primaryScreen.Bounds.Width;
                int height = primaryScreen.Bounds.Height;
                res = string.Format("{0}x{1}", width, height);
            }
            catch
            {

            }

            return res;
        }

        /// <summary>
        /// Returns the Version property of the first operating-system instance that has a non-empty
        /// value. An error is written to the console and null is returned.
        /// </summary>
        public static string GetWindowsVersionViaWMI()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Version, BuildNumber FROM Win32_OperatingSystem"))
                {
                    foreach (ManagementObject os in searcher.Get())
                    {
                        string version = os["Version"] as string;
                        if (!string.IsNullOrEmpty(version))
                        {
                            return version;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erreur lors de la récupération du numéro de version de Windows : " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Returns the Caption of the first video controller that has a non-empty caption, or null
        /// when none is found or WMI throws.
        /// </summary>
        public static string GetNomCarteGraphique()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController"))
                {
                    foreach (ManagementObject videoController in searcher.Get())
                    {
                        string description = videoController["Caption"] as string;
                        if (!string.IsNullOrEmpty(description))
                        {
                            return description;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erreur lors de la récupération du nom de la carte graphique : " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Like the other WMI helpers, a WMI failure is written to the console and gives the
        /// descriptions read so far. The HashSet merges identical descriptions, and the order they
        /// are joined in is not fixed.
        /// </summary>
        public static HashSet<string> GetEnsembleDesCartesGraphiques()
        {
            // The default string comparer is case-sensitive and ordinal, so descriptions differing
            // only in case are both kept.
            var res = new HashSet<string>();

            // Préparation de la requête pour obtenir la config affichage

            string query = "SELECT * FROM Win32_DisplayConfiguration";

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                {
                    // Exécution de la requête et parcours des résultats
                    foreach (ManagementObject videoController in searcher.Get())
                    {
                        // Récupération de la description de la carte graphique
                        string description = videoController["Description"] as string;

                        // Si la description n'est pas nulle, l'ajouter à la liste
                        if (!string.IsNullOrEmpty(description))
                        {
                            res.Add(description);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erreur lors de la récupération des cartes graphiques : " + ex.Message);
            }

            return res;
        }

        /// <summary>
        /// Returns the TotalPhysicalMemory of the first Win32_ComputerSystem instance in bytes. If
        /// the value is missing, the unboxing cast throws, and the catch turns that into 0.
        /// </summary>
        public static UInt64 GetTotalRAM()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem"))
                {
                    foreach (ManagementObject computerSystem in searcher.Get())
                    {
                        // La quantité totale de RAM est renvoyée en octets
                        return (UInt64)computerSystem["TotalPhysicalMemory"];
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erreur lors de la récupération de la quantité totale de RAM : " + ex.Message);
            }
            return 0;
        }

        // Fonction pour formater les octets
        public static string FormatBytes(UInt64 octets)
        {
            // Byte units in French abbreviations (octet, kilo-octet and so on), indexed by the
            // number of divisions by 1024.
            string[] unites = { "o", "Ko", "Mo", "Go", "To", "Po", "Eo", "Zo", "Yo" };
            int index = 0;
            decimal value = octets;

            // Convertir les octets en la plus grande unité possible
            while (Math.Round(value / 1024) >= 1)
            {
                value /= 1024;
                index++;
            }

            // Arrondir à l'entier le plus proche sans décimale
            int roundedValue = (int)Math.Round(value);

            // Retourner la valeur formatée avec l'unité correspondante
            return string.Format("{0} {1}", roundedValue, unites[index]);
        }

        public static string GetDirectXVersion()
        {
            try
            {

                // Registry.GetValue returns null when the key does not exist, and returns the
                // default null here when the value is absent.
                object value = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\DirectX", "Version", null);
                // A value stored with a non-string registry type fails this test and yields null.
                if (value != null && value is string)
                {
                    return (string)value;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erreur lors de la récupération de la version de DirectX : " + ex.Message);
            }
            return null;
        }
        #endregion


        public NameValueCollection GetNameValueCollection()
        {
            // Serializes the current instance through the overload below.
            return GetNameValueCollection(this);
        }
        // Méthode pour générer une NameValueCollection à partir d'une instance de MatomoJSONClass
        public NameValueCollection GetNameValueCollection(MatomoJSONClass jsonClass)
        {
            // Copies each field's current string, so later Set calls do not change a collection
            // already returned. Null fields such as an unset e_n are added as null entries.
            NameValueCollection collection = new NameValueCollection
                                             {
                                                    { "idsite", jsonClass.idsite },
                                                    { "rec", jsonClass.rec },
                                                    { "apiv", jsonClass.apiv },
                                                    { "ua", jsonClass.ua },
                                                    { "_id", jsonClass._id },
                                                    { "uid", jsonClass.uid },
                                                    { "rand", jsonClass.rand },
                                                    { "res", jsonClass.res },
                                                    { "new_visit", jsonClass.new_visit },
                                                    { "send_image", jsonClass.send_image },
                                                    { "dimension1", jsonClass.dimension1 },
                                                    { "dimension2", jsonClass.dimension2 },
                                                    { "dimension3", jsonClass.dimension3 },
                                                    { "dimension4", jsonClass.dimension4},
                                                    { "dimension5", jsonClass.dimension5},
                                                    { "dimension6", jsonClass.dimension6},
                                                    { "dimension7", jsonClass.dimension7},
                                                    { "dimension8", jsonClass.dimension8},
                                                    { "dimension9", jsonClass.dimension9},
                                                    { "dimension10", jsonClass.dimension10},
                                                    { "dimension11", jsonClass.dimension11},
                                                    { "url", jsonClass.url },
                                                    { "e_c", jsonClass.e_c},
                                                    { "e_a", jsonClass.e_a},
                                                    { "e_n", jsonClass.e_n},
                                                    { "e_v", jsonClass.e_v},
                                                };

            return collection;
        }
    }




}
