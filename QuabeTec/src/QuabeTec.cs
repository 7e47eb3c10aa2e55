using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;

namespace QuabeTec {
    /// <summary>
    /// Classe de chiffrage et déchiffrage de chaînes de caractères
    /// </summary>
    /// 
    public static class TelletiaCrypto {

        /// <summary>
        /// Chiffrage de la chaîne <para/>
        /// </summary>
        /// <param name="chaineEnClair">Chaîne à chiffrer</param>
        /// <param name="motDePasse">Mot de passe pour la clé de chiffrement</param>
        /// <returns>Chaîne de caractères chiffrée en Base64</returns>
        /// 
        public static string Encrypte(string chaineEnClair, string motDePasse) {
            string chaineChiffreeBase64 = null;
            if (chaineEnClair != null) {
                if (motDePasse == null) motDePasse = string.Empty;
                try {
                    byte[] tabChaineEnClair = Encoding.UTF8.GetBytes(chaineEnClair);
                    byte[] tabChaineChiffree = null;
                    byte[] tabMotDePasse = Encoding.UTF8.GetBytes(motDePasse);
                    tabMotDePasse = new SHA256Managed().ComputeHash(tabMotDePasse);
                    int tailleComplement = GetTailleComplement(tabMotDePasse);

                    byte[] tabComplement = GetTabOctetsAleatoires(tailleComplement);
                    byte[] tabChaineEnClairPlusComplement = new byte[tabComplement.Length + tabChaineEnClair.Length];
                    for (int i = 0; i < tabComplement.Length; i++) {
                        tabChaineEnClairPlusComplement[i] = tabComplement[i];
                    }
                    for (int i = 0; i < tabChaineEnClair.Length; i++) {
                        tabChaineEnClairPlusComplement[i + tabComplement.Length] = tabChaineEnClair[i];
                    }
                    tabChaineChiffree = Encrypte(tabChaineEnClairPlusComplement, tabMotDePasse);
                    chaineChiffreeBase64 = Convert.ToBase64String(tabChaineChiffree);
                }
                catch (Exception exp) {
                    MethodBase m = MethodBase.GetCurrentMethod();
                    Debug.WriteLine(m.Name + " -- " + exp.Message);
                }
            }
            return chaineChiffreeBase64;
        }

        /// <summary>
        /// Déchiffrage de la chaîne
        /// </summary>
        /// <param name="chaineCryptee">Chaîne à déchiffrer</param>
        /// <param name="motDePasse">Mot de passe pour la clé de chiffrement</param>
        /// <returns>Chaîne de caractères déchiffrée</returns>
        /// 
        public static string Decrypte(string chaineCryptee, string motDePasse) {
            string chaineEnClair = null;
            if (chaineCryptee != null) {
                if (motDePasse == null) motDePasse = string.Empty;
                try {
                    byte[] tabChaineCryptee = Convert.FromBase64String(chaineCryptee);
                    byte[] tabMotDePasse = Encoding.UTF8.GetBytes(motDePasse);
                    tabMotDePasse = new SHA256Managed().ComputeHash(tabMotDePasse);
                    byte[] tabChaineEnClair = Decrypte(tabChaineCryptee, tabMotDePasse);
                    if (tabChaineEnClair != null) {
                        int tailleComplement = GetTailleComplement(tabMotDePasse);
                        byte[] tabChaineEnClairSansComplement = new byte[tabChaineEnClair.Length - tailleComplement];
                        for (int i = tailleComplement; i < tabChaineEnClair.Length; i++) {
                            tabChaineEnClairSansComplement[i - tailleComplement] = tabChaineEnClair[i];
                        }
                        chaineEnClair = Encoding.UTF8.GetString(tabChaineEnClairSansComplement);
                    }
                }
                catch (Exception exp) {
                    MethodBase m = MethodBase.GetCurrentMethod();
                    Debug.WriteLine(m.Name + " -- " + exp.Message);
                }
            }
            return chaineEnClair;
        }

        /// <summary>
        /// Récupérer la taille du complément aléatoire d'octets à ajouter
        /// </summary>
        /// <param name="tabMotDePasse">Tableau d'octets du mot de passe</param>
        /// <returns>Taille du complément aléatoire d'octets</returns>
        /// 
        private static int GetTailleComplement(byte[] tabMotDePasse) {
            Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(tabMotDePasse, tabMotDePasse, 1000);
            byte[] tab2Octets = deriveBytes.GetBytes(2);
            StringBuilder chaine = new StringBuilder();
            for (int i = 0; i < tab2Octets.Length; i++) {
                chaine.Append(Convert.ToInt32(tab2Octets[i]).ToString());
            }
            int somme = 0;
            string chaineNum = chaine.ToString();
            foreach (Char c in chaineNum) {
                int n = Convert.ToInt32(c.ToString());
                somme += n;
            }
            return somme;
        }

        /// <summary>
        /// Récupérer un tableau d'octets aléatoires
        /// </summary>
        /// <param name="taille">Taille du tableau</param>
        /// <returns>Tableau d'octets aléatoires</returns>
        /// 
        public static byte[] GetTabOctetsAleatoires(int taille) {
            byte[] tab = new byte[taille];
            RNGCryptoServiceProvider cryptoProvider = new RNGCryptoServiceProvider();
            cryptoProvider.GetBytes(tab);
            return tab;
        }

        /// <summary>
        /// Chiffrage du tableau d'octets par le mot de passe
        /// </summary>
        /// <param name="tabChaineEnClair">Tableau d'octets à chiffrer</param>
        /// <param name="tabMotDePasse">Tableau d'octets du mot de passe</param>
        /// <returns>Tableau d'octets chiffré</returns>
        /// 
        private static byte[] Encrypte(byte[] tabChaineEnClair, byte[] tabMotDePasse) {
            byte[] tabChaineChiffree = null;
            byte[] tabSel = tabMotDePasse;
            using (MemoryStream ms = new MemoryStream()) {
                using (RijndaelManaged rijndaelManaged = new RijndaelManaged()) {
                    Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(tabMotDePasse, tabSel, 1000);
                    rijndaelManaged.KeySize = 256;
                    rijndaelManaged.BlockSize = 128;
                    rijndaelManaged.Key = deriveBytes.GetBytes(rijndaelManaged.KeySize / 8);
                    rijndaelManaged.IV = deriveBytes.GetBytes(rijndaelManaged.BlockSize / 8);
                    rijndaelManaged.Mode = CipherMode.CBC;
                    using (CryptoStream cs = new CryptoStream(ms, rijndaelManaged.CreateEncryptor(), CryptoStreamMode.Write)) {
                        cs.Write(tabChaineEnClair, 0, tabChaineEnClair.Length);
                        cs.Close();
                    }
                    tabChaineChiffree = ms.ToArray();
                }
            }
            return tabChaineChiffree;
        }

        /// <summary>
        /// Déchiffrage du tableau d'octets par le mot de passe
        /// </summary>
        /// <param name="tabChaineCryptee">Tableau d'octets à déchiffrer</param>
        /// <param name="tabMotDePasse">Tableau d'octets du mot de passe</param>
        /// <returns>Tableau d'octets déchiffré</returns>
        /// 
        private static byte[] Decrypte(byte[] tabChaineCryptee, byte[] tabMotDePasse) {
            byte[] tabChaineEnClair = null;
            byte[] tabSel = tabMotDePasse;
            using (MemoryStream ms = new MemoryStream()) {
                using (RijndaelManaged rijndaelManaged = new RijndaelManaged()) {
                    Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(tabMotDePasse, tabSel, 1000);
                    rijndaelManaged.KeySize = 256;
                    rijndaelManaged.BlockSize = 128;
                    rijndaelManaged.Key = deriveBytes.GetBytes(rijndaelManaged.KeySize / 8);
                    rijndaelManaged.IV = deriveBytes.GetBytes(rijndaelManaged.BlockSize / 8);
                    rijndaelManaged.Mode = CipherMode.CBC;
                    using (CryptoStream cs = new CryptoStream(ms, rijndaelManaged.CreateDecryptor(), CryptoStreamMode.Write)) {
                        cs.Write(tabChaineCryptee, 0, tabChaineCryptee.Length);
                        cs.Close();
                    }
                    tabChaineEnClair = ms.ToArray();
                }
            }
            return tabChaineEnClair;
        }

        /// <summary>
        /// Encodage de la chaîne en clair en Base64 (sans mot de passe)
        /// </summary>
        /// <param name="texteEnClair">Chaîne à encoder</param>
        /// <returns>Chaîne encodée en Base64</returns>
        /// 
        public static string Base64Encode(string texteEnClair) {
            if (string.IsNullOrEmpty(texteEnClair)) return texteEnClair;
            byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(texteEnClair);
            return Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Décodage de la chaîne encodée en Base64 (sans mot de passe)
        /// </summary>
        /// <param name="texteBase64">Chaîne à décoder</param>
        /// <returns>Chaîne décodée</returns>
        /// 
        public static string Base64Decode(string texteBase64) {
            if (string.IsNullOrEmpty(texteBase64)) return texteBase64;
            byte[] plainTextBytes = Convert.FromBase64String(texteBase64);
            return System.Text.Encoding.UTF8.GetString(plainTextBytes);
        }
    }

    /// <summary>
    /// Méthodes d'extension
    /// </summary>
    /// 
    public static class TelletiaExtensions {
        /// <summary>
        /// Méthode d'exécution d'une action dans une liste
        /// </summary>
        /// <typeparam name="T">Type d'objet de la liste</typeparam>
        /// <param name="source">Liste d'objets</param>
        /// <param name="action">Action à exécuter</param>

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action) {
            foreach (var element in source) action(element);
        }

        /// <summary>
        /// Retirer tous les occurrences d'une chaîne au début d'une chaîne
        /// </summary>
        /// <param name="source">Chaîne originale</param>
        /// <param name="chaineDebutAEnlever">Chaîne au début de la chaîne originale à enlever</param>
        /// <returns>Chaîne dont les occurrences de chaîne au début ont été enlevées</returns>

        public static string TrimStart(this string source, string chaineDebutAEnlever) {
            if (string.IsNullOrEmpty(chaineDebutAEnlever)) return source;
            string s = source;
            while (s.StartsWith(chaineDebutAEnlever)) s = s.Substring(chaineDebutAEnlever.Length);
            return s;
        }

        /// <summary>
        /// Retirer tous les occurrences d'une chaîne à la fin d'une chaîne
        /// </summary>
        /// <param name="source">Chaîne originale</param>
        /// <param name="chaineFinAEnlever">Chaîne à la fin de la chaîne originale à enlever</param>
        /// <returns>Chaîne dont les occurrences de caractères à la fin ont été enlevées</returns>

        public static string TrimEnd(this string source, string chaineFinAEnlever) {
            if (string.IsNullOrEmpty(chaineFinAEnlever)) return source;
            string s = source;
            while (s.EndsWith(chaineFinAEnlever)) s = s.Substring(0, s.Length - chaineFinAEnlever.Length);
            return s;
        }

        /// <summary>
        /// Méthode d'enlever un ou plusieurs attributs au fichier
        /// </summary>
        /// <param name="attributs">Attributs actuels du fichier</param>
        /// <param name="attributesAEnlever">Attributs à enlever</param>
        /// <returns>Attributs du fichier sans les attributs à enlever</returns>

        public static FileAttributes EnleverAttributs(this FileAttributes attributs, FileAttributes attributesAEnlever) {
            return attributs & ~attributesAEnlever;
        }

        /// <summary>
        /// Méthode d'ajouter un ou plusieurs attributs au fichier
        /// </summary>
        /// <param name="attributs">Attributs actuels du fichier</param>
        /// <param name="attributesAAjouter">Attributs à ajouter</param>
        /// <returns>Attributs du fichier contenant les attributs à ajouter</returns>

        public static FileAttributes AjouterAttributs(FileAttributes attributs, FileAttributes attributesAAjouter) {
            return attributs | attributesAAjouter;
        }

        private static void DoEnleverAttributLectureSeule(DirectoryInfo DI) {
            foreach (string nomFichier in Directory.GetFiles(DI.FullName)) {
                FileInfo FI = new FileInfo(nomFichier);
                FileAttributes attributes = FI.Attributes;
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                    FI.Attributes = FI.Attributes & ~FileAttributes.ReadOnly;
                }
            }
        }

        private static void DoAjouterAttributLectureSeule(DirectoryInfo DI) {
            foreach (string nomFichier in Directory.GetFiles(DI.FullName)) {
                FileInfo FI = new FileInfo(nomFichier);
                FileAttributes attributes = FI.Attributes;
                if ((attributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly) {
                    FI.Attributes = FI.Attributes | FileAttributes.ReadOnly;
                }
            }
        }

        /// <summary>
        /// Méthode d'enlever un ou plusieurs attributs au fichier
        /// </summary>
        /// <param name="nomFichier">Nom du fichier complet</param>
        /// <param name="attributesAEnlever">Attributs à enlever</param>
        /// <returns>Vrai si les attributs ont été changés dans le fichier / Faux dans le cas contraire</returns>

        public static bool DoEnleverAttribut(string nomFichier, FileAttributes attributesAEnlever) {
            bool isOK = false;
            if (File.Exists(nomFichier)) {
                FileInfo FI = new FileInfo(nomFichier);
                FileAttributes attributes = FI.Attributes;
                if ((attributes & attributesAEnlever) == attributesAEnlever) {
                    FI.Attributes = FI.Attributes & ~attributesAEnlever;
                    isOK = true;
                }
            }
            return isOK;
        }

        /// <summary>
        /// Méthode d'ajouter un ou plusieurs attributs au fichier
        /// </summary>
        /// <param name="nomFichier">Nom du fichier complet</param>
        /// <param name="attributesAAjouter">Attributs à ajouter</param>
        /// <returns>Vrai si les attributs ont été changés dans le fichier / Faux dans le cas contraire</returns>

        public static bool DoAjouterAttribut(string nomFichier, FileAttributes attributesAAjouter) {
            bool isOK = false;
            if (File.Exists(nomFichier)) {
                FileInfo FI = new FileInfo(nomFichier);
                FileAttributes attributes = FI.Attributes;
                if ((attributes & attributesAAjouter) != attributesAAjouter) {
                    FI.Attributes = FI.Attributes | attributesAAjouter;
                    isOK = true;
                }
            }
            return isOK;
        }
    }

    /// <summary>
    /// Classe des méthodes JSON pour des contrats de données
    /// </summary>
    /// 

    public static class TelletiaJSON {
        private const string INDENTATION_CHAINE_JSON = "    ";

        /// <summary>
        /// Méthode de création d'une chaîne au format JSON à partir d'un objet
        /// </summary>
        /// <param name="objet">Objet d'un type donné</param>
        /// <returns>Chaîne au format JSON créée</returns>

        public static string GetJSONFromObjet<T>(T objet) {
            string chaineJSON = string.Empty;
            try {
                if (objet != null) {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                    MemoryStream stream = new MemoryStream();
                    serializer.WriteObject(stream, objet);
                    chaineJSON = Encoding.UTF8.GetString(stream.ToArray());
                }
            }
            catch (Exception exp) {
                MethodBase m = MethodBase.GetCurrentMethod();
                Debug.WriteLine(m.Name + " -- " + exp.Message);
            }
            return chaineJSON;
        }

        /// <summary>
        /// Méthode d'extraction d'un objet à partir d'une chaîne au format JSON
        /// </summary>
        /// <param name="chaineJSON">Chaîne au format JSON</param>
        /// <returns>Objet d'un type donné créé</returns>

        public static T GetObjetFromJSON<T>(string chaineJSON) {
            T objet = default(T);
            try {
                if (!string.IsNullOrEmpty(chaineJSON)) {
                    MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(chaineJSON));
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                    objet = (T)serializer.ReadObject(stream);
                }
            }
            catch (Exception exp) {
                MethodBase m = MethodBase.GetCurrentMethod();
                Debug.WriteLine(m.Name + " -- " + exp.Message);
            }
            return objet;
        }

        /// <summary>
        /// Méthode de vérification de la validité de la chaîne au format JSON
        /// </summary>
        /// <param name="json">Chaîne au format JSON</param>
        /// <returns>True si chaîne valide / False dans le cas contraire</returns>

        public static bool IsJSONValide(string json) {
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json))) {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(object));
                try {
                    serializer.ReadObject(stream);
                    return true;
                }
                catch (Exception ex) {
                    Console.WriteLine("Erreur lors de la désérialisation : " + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Méthode de vérification de la validité du fichier au format JSON
        /// </summary>
        /// <param name="nomFichierInfoComplet">Nom du fichier au format JSON (avec son chemin d'accès)</param>
        /// <returns>True si contenu du fichier valide / False dans le cas contraire</returns>

        public static bool IsFichierJSONValide(string nomFichierInfoComplet) {
            string chaineJSON = GetTexteInfoFromFichierJSON(nomFichierInfoComplet);
            return IsJSONValide(chaineJSON);
        }

        /// <summary>
        /// Méthode d'extraction de l'objet à partir d'un fichier au format JSON
        /// </summary>
        /// <param name="nomFichierInfoComplet">Nom du fichier au format JSON (avec son chemin d'accès)</param>
        /// <returns>Objet d'un type passé en paramètre</returns>

        public static T GetObjetFromFichierJSON<T>(string nomFichierInfoComplet) {
            string chaineJSON = GetTexteInfoFromFichierJSON(nomFichierInfoComplet);
            return GetObjetFromJSON<T>(chaineJSON);
        }

        /// <summary>
        /// Méthode d'extraction de l'objet à partir d'un fichier au format JSON
        /// </summary>
        /// <param name="dossier">Dossier contenant le fichier au format JSON</param>
        /// <param name="nomFichierInfo">Nom du fichier au format JSON</param>
        /// <returns>Objet d'un type passé en paramètre</returns>

        public static T GetObjetFromFichierJSON<T>(string dossier, string nomFichierInfo) {
            return GetObjetFromFichierJSON<T>(Path.Combine(dossier, nomFichierInfo));
        }

        /// <summary>
        /// Méthode d'extraction du texte contenu dans le fichier au format JSON
        /// </summary>
        /// <param name="nomFichierInfoComplet">Nom du fichier au format JSON (avec son chemin d'accès)</param>
        /// <returns>Texte contenu dans le fichier au format JSON</returns>

        public static string GetTexteInfoFromFichierJSON(string nomFichierInfoComplet) {
            string texteFichier = string.Empty;
            try {
                if (File.Exists(nomFichierInfoComplet)) texteFichier = File.ReadAllText(nomFichierInfoComplet);
            }
            catch (UnauthorizedAccessException exp) {
                MethodBase m = MethodBase.GetCurrentMethod();
                Debug.WriteLine(m.Name + " -- " + exp.Message);
            }
            return texteFichier;
        }

        /// <summary>
        /// Méthode d'extraction du texte contenu dans le fichier au format JSON
        /// </summary>
        /// <param name="dossier">Dossier contenant le fichier au format JSON</param>
        /// <param name="nomFichierInfo">Nom du fichier au format JSON</param>
        /// <returns>Texte contenu dans le fichier au format JSON</returns>

        public static string GetTexteInfoFromFichierJSON(string dossier, string nomFichierInfo) {
            return GetTexteInfoFromFichierJSON(Path.Combine(dossier, nomFichierInfo));
        }

        /// <summary>
        /// Méthode d'enregistrement d'un objet dans un fichier au format JSON
        /// </summary>
        /// <param name="objet">Objet d'un type donné</param>
        /// <param name="nomFichierInfo">Nom du fichier au format JSON</param>
        /// <param name="isFormatJSON">Booléen pour formater le format JSON</param>
        /// <returns>Vrai si objet enregistré / Faux dans le cas contraire</returns>

        public static bool SetObjetToFichierJSON<T>(T objet, string nomFichierInfo, bool isFormatJSON = false) {
            bool isOK = false;
            try {
                string chaineJSON = GetJSONFromObjet<T>(objet);
                // Objet nul ou non sérialisable : le fichier existant est gardé
                if (string.IsNullOrEmpty(chaineJSON)) return isOK;
                string chemin = Path.GetDirectoryName(Path.GetFullPath(nomFichierInfo));
                Directory.CreateDirectory(chemin);
                if (File.Exists(nomFichierInfo)) {
                    File.Delete(nomFichierInfo);
                }
                if (isFormatJSON) chaineJSON = FormatJson(chaineJSON);
                File.WriteAllText(nomFichierInfo, chaineJSON);
                isOK = File.Exists(nomFichierInfo);
            }
            catch (Exception exp) {
                MethodBase m = MethodBase.GetCurrentMethod();
                Debug.WriteLine(m.Name + " -- " + exp.Message);
            }
            return isOK;
        }

        /// <summary>
        /// Méthode de mise en forme de la chaîne au format JSON
        /// </summary>
        /// <param name="chaineJson">Chaîne à mettre en forme au format JSON</param>
        /// <param name="chaineIndentation">Chaîne d'indentation</param>
        /// <returns>Chaîne mise en forme au format JSON</returns>
        
        public static string FormatJson(string chaineJson, string chaineIndentation = null) {
            if (string.IsNullOrEmpty(chaineIndentation)) chaineIndentation = INDENTATION_CHAINE_JSON;
            int niveauCourant = 0;
            bool isDansChaine = false;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < chaineJson.Length; i++) {
                var ch = chaineJson[i];
                switch (ch) {
                    case '[':
                    case '{':
                        sb.Append(ch);
                        if (!isDansChaine) {
                            sb.AppendLine();
                            Enumerable.Range(0, ++niveauCourant).ForEach(item => sb.Append(chaineIndentation));
                        }
                        break;
                    case ']':
                    case '}':
                        if (!isDansChaine) {
                            sb.AppendLine();
                            Enumerable.Range(0, --niveauCourant).ForEach(item => sb.Append(chaineIndentation));
                        }
                        sb.Append(ch);
                        break;
                    case '\"':
                        sb.Append(ch);
                        bool isEscape = false;
                        int k = i;
                        while (k > 0 && chaineJson[--k] == '\\') isEscape = !isEscape;
                        if (!isEscape) isDansChaine = !isDansChaine;
                        break;
                    case ',':
                        sb.Append(ch);
                        if (!isDansChaine) {
                            sb.AppendLine();
                            Enumerable.Range(0, niveauCourant).ForEach(item => sb.Append(chaineIndentation));
                        }
                        break;
                    case ':':
                        sb.Append(ch);
                        if (!isDansChaine) sb.Append(" ");
                        break;
                    default:
                        sb.Append(ch);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
