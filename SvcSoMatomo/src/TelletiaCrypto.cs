using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace SvcSoMatomo
{
    /// <summary>
    /// Password-based AES string encryption with a random prefix, plus plain Base64 helpers.
    /// Encrypte and Decrypte must stay in step: same password hashing, prefix length, key and IV
    /// derivation.
    /// </summary>
    public static class TelletiaCrypto
    {
        /// <summary>
        /// Encryption d'une chaine de caractères
        /// </summary>
        /// <param name="chaineEnClair">La chaine de caractères à crypter</param>
        /// <param name="motDePasse">Le mot de passe à utiliser pour la clé de cryptage de la chaine de caractère</param>
        public static string Encrypte(string chaineEnClair, string motDePasse)
        {
            // Returns null when the input is null or when any step throws. The exception is
            // reported through QuabeTec.SetMatomoError and not rethrown.
            string chaineCryptee = null;

            if (chaineEnClair != null)
            {
                // A null password is treated as empty, so null and "" encrypt and decrypt
                // interchangeably.
                if (motDePasse == null)
                {
                    motDePasse = string.Empty;
                }

                try
                {
                    byte[] tabChaineEnClair = Encoding.UTF8.GetBytes(chaineEnClair);
                    byte[] tabChaineCryptee = null;

                    // Passage de la passphase en tableau d'octets 
                    var tabMotDePasse = Encoding.UTF8.GetBytes(motDePasse);

                    // Passage de la passphase en tableau d'octets hashée
                    tabMotDePasse = SHA256.Create().ComputeHash(tabMotDePasse);

                    // Détermination du nb d'octets à rajouter en entête de la chaine à cryter
                    int tailleComplement = GetTailleComplement(tabMotDePasse);

                    // détermination de l'entête aléatoire de la chaine à crypter
                    byte[] tabOctetsAleatoireComplement = GetTabOctetsAleatoires(tailleComplement);

                    // Ajout du tableau d'octets aléatoires : au début de la chaine en clair
                    byte[] tabChaineEnClairPlusComplement = new byte[tabOctetsAleatoireComplement.Length + tabChaineEnClair.Length];

                    // The buffer is the random prefix followed by the UTF-8 text. The prefix
                    // length is not stored: Decrypte recomputes it from the same hashed password
                    // and strips that many bytes.
                    for (int i = 0; i < tabOctetsAleatoireComplement.Length; i++)
                    {
                        tabChaineEnClairPlusComplement[i] = tabOctetsAleatoireComplement[i];
                    }

                    for (int i = 0; i < tabChaineEnClair.Length; i++)
                    {
                        tabChaineEnClairPlusComplement[i + tabOctetsAleatoireComplement.Length] = tabChaineEnClair[i];
                    }

                    tabChaineCryptee = Encrypte(tabChaineEnClairPlusComplement, tabMotDePasse);
                    // Decrypte expects exactly this Base64 form.
                    chaineCryptee = Convert.ToBase64String(tabChaineCryptee);
                }
                catch (Exception ex)
                {
                    MethodBase methode = MethodBase.GetCurrentMethod();
                    QuabeTec.SetMatomoError(MatomoError.DecryptJSON , methode.Name, "La chaine n'a pas pu être décryptée :  : " + ex.Message);
                }
            }

            return chaineCryptee;
        }

        /// <summary>
        /// Decryption d'une chaine de caractères cryptée
        /// </summary>
        /// <param name="chaineCryptee">La chaine de caractères à décrypter</param>
        /// <param name="motDePasse">Le mot de passe à utiliser pour la clé de décryptage de la chaine de caractère</param>
        public static string Decrypte(string chaineCryptee, string motDePasse)
        {
            // Returns null for null input, invalid Base64, a wrong password or corrupt data, after
            // reporting the error.
            string chaineEnClair = null;

            if (chaineCryptee != null)
            {
                if (motDePasse == null)
                {
                    motDePasse = string.Empty;
                }

                try
                {
                    byte[] tabChaineCryptee = Convert.FromBase64String(chaineCryptee);
                    byte[] tabMotDePasse = Encoding.UTF8.GetBytes(motDePasse);

                    tabMotDePasse = SHA256.Create().ComputeHash(tabMotDePasse);

                    byte[] tabChaineEnClair = Decrypte(tabChaineCryptee, tabMotDePasse);

                    if (tabChaineEnClair != null)
                    {
                        // Détermination du nb d'octets ajoutés en entête de la chaine cryptée
                        int tailleComplement = GetTailleComplement(tabMotDePasse);

                        // suppression de l'entête aléatoire de la chaine décryptée
                        byte[] tabChaineEnClairFinale = new byte[tabChaineEnClair.Length - tailleComplement];

                        for (int i = tailleComplement; i < tabChaineEnClair.Length; i++)
                        {
                            tabChaineEnClairFinale[i - tailleComplement] = tabChaineEnClair[i];
                        }

                        chaineEnClair = Encoding.UTF8.GetString(tabChaineEnClairFinale);
                    }
                }
                catch (Exception ex)
                {
                    MethodBase methode = MethodBase.GetCurrentMethod();
                    QuabeTec.SetMatomoError( MatomoError.DecryptJSON , methode.Name, "La chaine n'a pas pu être décryptée : " + ex.Message);
                }
            }

            return chaineEnClair;
        }

        /// <summary>
        /// Détermination de la taille d'entête aléatoire à mettre dans la chaine à crypter
        /// </summary>
        /// <param name="tabMotDePasse">le mot de passe en tableau d'octets</param>
        /// <returns>Taille du nb d'octets à rajouter dans la chaine à cryter</returns>
        private static int GetTailleComplement(byte[] tabMotDePasse)
        {
            // The SHA-256 hash is used as both password and salt. The result depends only on the
            // password, which is why Encrypte and Decrypte agree.
            Rfc2898DeriveBytes hashage = new Rfc2898DeriveBytes(tabMotDePasse, tabMotDePasse, 1000);
            byte[] retour = hashage.GetBytes(2);

            // Each byte is written in decimal and the digits are summed. For example, bytes 200
            // and 7 give "2007", so 2+0+0+7 = 9. Each byte contributes at most 19 (from 199), so
            // the prefix is 0 to 38 bytes.
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < retour.Length; i++)
            {
                sb.Append(Convert.ToInt32(retour[i]).ToString());
            }

            int taille = 0;

            string valeurs = sb.ToString();

            foreach (var c in valeurs)
            {
                int val = Convert.ToInt32(c.ToString());
                taille += val;
            }

            return taille;
        }

        /// <summary>
        /// Retourne un tableau d'octets aléatoires de la taille souhaitée
        /// </summary>
        public static byte[] GetTabOctetsAleatoires(int taille)
        {
            // A size of 0 gives an empty array. The bytes come from a cryptographic RNG.
            byte[] buffer = new byte[taille];
            RNGCryptoServiceProvider.Create().GetBytes(buffer);
            return buffer;
        }

        private static byte[] Encrypte(byte[] tabChaineEnClair, byte[] tabMotDePasse)
        {

            byte[] tabChaineCryptee = null;
            // Key and IV depend only on the password, so the same password always gives the same
            // key and IV.
            byte[] tabSalt = tabMotDePasse;

            using (MemoryStream msChaineCryptee = new MemoryStream())
            {
                using (RijndaelManaged AES = new RijndaelManaged())
                {
                    Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(tabMotDePasse, tabSalt, 1000);

                    AES.KeySize = 256;
                    AES.BlockSize = 128;
                    // The key must be read before the IV, both from the same stream of derived
                    // bytes. Decrypte reads them in the same order to get the same values.
                    AES.Key = deriveBytes.GetBytes(AES.KeySize / 8);
                    AES.IV = deriveBytes.GetBytes(AES.BlockSize / 8);
                    AES.Mode = CipherMode.CBC;

                    using (CryptoStream cs = new CryptoStream(msChaineCryptee, AES.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(tabChaineEnClair, 0, tabChaineEnClair.Length);
                        // Closing flushes the last padded block into the MemoryStream. ToArray
                        // still works after the stream is closed.
                        cs.Close();
                    }
                    tabChaineCryptee = msChaineCryptee.ToArray();
                }
            }

            return tabChaineCryptee;
        }


        private static byte[] Decrypte(byte[] tabChaineCryptee, byte[] tabMotDePasse)
        {
            byte[] tabChaineEnClair = null;
            byte[] tabSalt = tabMotDePasse;

            using (MemoryStream msChaineEnClair = new MemoryStream())
            {
                using (RijndaelManaged AES = new RijndaelManaged())
                {
                    Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(tabMotDePasse, tabSalt, 1000);

                    AES.KeySize = 256;
                    AES.BlockSize = 128;
                    AES.Key = deriveBytes.GetBytes(AES.KeySize / 8);
                    AES.IV = deriveBytes.GetBytes(AES.BlockSize / 8);
                    AES.Mode = CipherMode.CBC;

                    using (CryptoStream cs = new CryptoStream(msChaineEnClair, AES.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(tabChaineCryptee, 0, tabChaineCryptee.Length);
                        // With a wrong key, the padding check on the last block generally throws
                        // here. The public Decrypte catches it.
                        cs.Close();
                    }
                    tabChaineEnClair = msChaineEnClair.ToArray();
                }
            }

            return tabChaineEnClair;
        }

        public static string Base64Encode(string texteEnClair)
        {
            // Null and empty strings are returned unchanged.
            if (String.IsNullOrEmpty(texteEnClair)) return texteEnClair;
            byte[] texteEnClairOctets = Encoding.UTF8.GetBytes(texteEnClair);
            return Convert.ToBase64String(texteEnClairOctets);
        }
        public static string Base64Decode(string texteBase64)
        {
            if (String.IsNullOrEmpty(texteBase64)) return texteBase64;
            // Invalid Base64 throws FormatException, which is not caught here.
            byte[] texteBase64Octets = Convert.FromBase64String(texteBase64);
            return Encoding.UTF8.GetString(texteBase64Octets);
        }



    }
}
