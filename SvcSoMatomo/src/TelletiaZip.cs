using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using QuabeTec;

namespace SvcSoMatomo
{
    /// <summary>
    /// Zip and JSON helpers. Most methods catch every exception, write it to Debug output and
    /// return false, an empty list or default. Callers learn of a failure only through that return
    /// value. GetTexteInfoFromFichierJSONZip and the two ...FromTexteInfo writers do not catch, so
    /// their exceptions reach the caller.
    /// </summary>
    public static class TelletiaZip
    {
        /// <summary>
        /// Extracts into a sibling folder named after the zip without its extension, so
        /// C:\in\lot.zip goes to C:\in\lot. ExtractToDirectory throws if any target file already
        /// exists. Re-extracting into a filled folder therefore returns false unless the flag
        /// deletes the folder first.
        /// </summary>
        static public bool UnzipFichier(string fichierZip, bool isSuppressionSousDossierAvantDecompression = false)
        {
            bool retour = false;

            try
            {
                FileInfo infoFichierZip = new FileInfo(fichierZip);
                string chemin = Path.Combine(infoFichierZip.DirectoryName, Path.GetFileNameWithoutExtension(fichierZip));

                // The whole subfolder is removed, including files the archive does not hold.
                if (isSuppressionSousDossierAvantDecompression)
                    if (Directory.Exists(chemin))
                        Directory.Delete(chemin, true);

                // Creation du dossier avec le nom du fichier zip, sans l'extension .zip
                Directory.CreateDirectory(chemin);

                // Deziper au sous-dossier
                ZipFile.ExtractToDirectory(fichierZip, chemin);
                retour = true;
            }
            catch (Exception ex)
            {
                retour = false;
                MethodBase methodInfo = System.Reflection.MethodInfo.GetCurrentMethod();
                string message = methodInfo.Name + " -- " + ex.Message;
                Debug.WriteLine(message);
            }

            return retour;
        }

        /// <summary>
        /// Policy UnZipFichier applies when the target file already exists.
        /// </summary>
        public enum Overwrite
        {
            Toujours = 0,
            SiPlusRecent = 1,
            Jamais = 2
        }

        /// <summary>
        /// Dezippe une archive zip dans le dossier de destination fourni.
        /// Seulement les fichiers plus recents que le fichier courant sera remplace par celui dans 
        /// l'archive
        /// </summary>
        public static bool UnzipToutFichier(
            string fichierZip,
            string dossierRacineDestination,
            Overwrite overwriteMethod = Overwrite.SiPlusRecent)
        {
            // Starts true, so an archive with no entries reports success.
            bool retour = true;
            try
            {

                using (var archive = ZipFile.OpenRead(fichierZip))
                {
                    foreach (var fichierAExtraire in archive.Entries)
                    {
                        // Every entry is extracted, even after a failed one; the result stays
                        // false once an entry has failed.
                        retour = UnZipFichier(fichierAExtraire, dossierRacineDestination, overwriteMethod) && retour;
                    }
                }

            }
            catch (Exception ex)
            {
                retour = false;
                MethodBase methodInfo = System.Reflection.MethodInfo.GetCurrentMethod();
                string message = methodInfo.Name + " -- " + ex.Message;
                Debug.WriteLine(message);
            }

            return retour;
        }

        /// <summary>
        /// Liste les fichiers qui serait créé avec la commande ExtractToDirectory sur le meme fichier.
        /// </summary>
        public static List<string> GetListeFichiersDestinationZip(
            string fichierZip,
            string dossierRacineDestination = "")
        {
            List<string> liste = new List<string>();
            try
            {

                using (var archive = ZipFile.OpenRead(fichierZip))
                {
                    foreach (var fichierAExtraire in archive.Entries)
                    {
                        // Uses FullName, so "sub/a.txt" with root C:\out is listed under C:\out\sub,
                        // where ExtractToDirectory writes it; a directory entry yields its folder.
                        // On error, the entries gathered so far are returned.
                        liste.Add(Path.Combine(dossierRacineDestination, fichierAExtraire.FullName));
                    }
                }

            }
            catch (Exception ex)
            {
                MethodBase methodInfo = System.Reflection.MethodInfo.GetCurrentMethod();
                string message = methodInfo.Name + " -- " + ex.Message;
                Debug.WriteLine(message);
            }

            return liste;
        }

        /// <summary>
        /// Dezippe un fichier provenant d'un fichier zip dans le repertoire desire.
        /// Si le fichier existe déjà, il est remplacé selon la méthode d'écrasement fournie.
        /// </summary>
        public static bool UnzipUnFichier(
            string fichierZip, 
            string nomFichierAExtraire, 
            string dossierRacineDestination, 
            Overwrite overwriteMethod = Overwrite.SiPlusRecent)
        {
            bool retour = false;
            try
            {
                using (var archive = ZipFile.OpenRead(fichierZip))
                {

                    // Find the file to extract in the archive
                    var fichierAExtraire = archive.Entries.Where(f => f.Name == Path.GetFileName(nomFichierAExtraire)).FirstOrDefault();
                    // The lookup matches the file name only, case-sensitive, and the first match
                    // wins. The folder part of nomFichierAExtraire is ignored. A missing entry
                    // returns false.
                    if (fichierAExtraire != null )
                    {
                        retour = UnZipFichier(fichierAExtraire, dossierRacineDestination, overwriteMethod);
                    }
                }

            }
            catch (Exception ex)
            {
                retour = false;
                MethodBase methodInfo = System.Reflection.MethodInfo.GetCurrentMethod();
                string message = methodInfo.Name + " -- " + ex.Message;
                Debug.WriteLine(message);
            }

            return retour;
        }
        /// <summary>
        /// Extracts one entry to the destination joined with the entry's full path, so subfolders
        /// are recreated. Returns true when the target exists afterwards. That includes a file kept
        /// in place by SiPlusRecent or Jamais.
        /// </summary>
        public static bool UnZipFichier(
            ZipArchiveEntry zipFichierAExtraire, 
            string dossierRacineDestination,
            Overwrite overwriteMethod = Overwrite.SiPlusRecent)
        {
            bool retour = false;
            try
            {
                // Compute full name
                string completeFileName = Path.Combine(dossierRacineDestination, zipFichierAExtraire.FullName);

                // The entry must stay inside the destination folder
                string dossierRacineComplet = Path.GetFullPath(string.IsNullOrEmpty(dossierRacineDestination) ? "." : dossierRacineDestination);
                // The trailing separator stops a sibling such as C:\out2 from passing the prefix
                // test for C:\out. Example: root C:\out becomes C:\out\, and entry "..\x.txt"
                // resolves to C:\x.txt and is rejected. An empty root resolves to the current
                // directory.
                if (!dossierRacineComplet.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    dossierRacineComplet += Path.DirectorySeparatorChar;
                // Case is ignored, as Windows paths are.
                if (!Path.GetFullPath(completeFileName).StartsWith(dossierRacineComplet, StringComparison.OrdinalIgnoreCase))
                    throw new IOException("Entree hors du dossier de destination : " + zipFichierAExtraire.FullName);

                // Create directory if not exist
                string directoryName = Path.GetDirectoryName(Path.GetFullPath(completeFileName));
                // Needed for entries under subfolders; does nothing when the folder already
                // exists.
                Directory.CreateDirectory(directoryName);

                // A directory entry has an empty Name: the folder just created is all it holds.
                if (string.IsNullOrEmpty(zipFichierAExtraire.Name))
                    return true;

                // ExtractToFile simply overwrites existing files, if they are there.
                // There are 3 scenarios :
                // - erase anyway
                // - erase if the file in zip is more recent
                // - dont erase if already there
                switch (overwriteMethod)
                {
                    // Overwrite it anyway 
                    case Overwrite.Toujours:
                        // ExtractToFile cannot overwrite a read-only file, so the attributes are
                        // rewritten without ReadOnly first.
                        if (File.Exists(completeFileName))
                        {
                            File.SetAttributes(completeFileName, File.GetAttributes(completeFileName).EnleverAttributs(FileAttributes.ReadOnly));
                        }
                        zipFichierAExtraire.ExtractToFile(completeFileName, true);
                        break;

                    // Overwrite it only if the one in the zip is more recent
                    case Overwrite.SiPlusRecent:
                        // The local write time is cast with the machine's offset, so two instants
                        // are compared. An equal time keeps the existing file.
                        if (!File.Exists(completeFileName) ||
                            ((DateTimeOffset)File.GetLastWriteTime(completeFileName) < zipFichierAExtraire.LastWriteTime))
                        {
                            if (File.Exists(completeFileName))
                            {
                                File.SetAttributes(completeFileName, File.GetAttributes(completeFileName).EnleverAttributs(FileAttributes.ReadOnly));
                            }
                            zipFichierAExtraire.ExtractToFile(completeFileName, true);
                        }
                        break;

                    // Don't delete it if it's present. Only write if not present.
                    case Overwrite.Jamais:
                        // ExtractToFile without overwrite throws when the file exists; this check
                        // avoids that.
                        if (!File.Exists(completeFileName))
                        {
                            zipFichierAExtraire.ExtractToFile(completeFileName);
                        }
                        break;

                    // Not reachable
                    default:
                        break;
                }

                // Check if extraction is success
                retour = File.Exists(completeFileName);

            }
            catch (Exception ex)
            {
                retour = false;
                MethodBase methodInfo = System.Reflection.MethodInfo.GetCurrentMethod();
                string message = methodInfo.Name + " -- " + ex.Message;
                Debug.WriteLine(message);
            }

            return retour;
        }

        /// <summary>
        /// Zip un fichier dans un fichier zip. Si le fichier existe deja dans l'archive, il est supprime avant d'etre rajoute.
        /// </summary>
        public static bool ZipFichierRemplace(
            string fichierSource,
            string fichierArchive,
            string fichierZip,
            CompressionLevel niveauDeCompression = CompressionLevel.Optimal)
        {
            bool retour = false;
            try
            {
                // Si le fichier zip existe, on va modifier l'archive existant, sinon le creer.
                var packageArchiveMode = ZipArchiveMode.Create;
                if (File.Exists(fichierZip))
                    packageArchiveMode = ZipArchiveMode.Update;

                // Verifier si le fichier existe deja dans l'archive, sur requete du client.
                using (ZipArchive archive = ZipFile.Open(fichierZip, packageArchiveMode))
                {
                    // Check if the file exists in archive; a new archive (Create mode) cannot list
                    // its entries and holds none.
                    var fichierExistant = packageArchiveMode == ZipArchiveMode.Create ? null : archive.Entries.Where(f => f.Name == Path.GetFileName(fichierArchive)).FirstOrDefault();
                    // The old entry is found by file name only, so "a/x.json" replaces an existing
                    // "b/x.json". Only the first match is removed.
                    if (fichierExistant != null)
                    {
                        // Delete old one to create a new one
                        fichierExistant.Delete();
                    }
                    archive.CreateEntryFromFile(fichierSource, fichierArchive, niveauDeCompression);
                }
                retour = true;
            }
            catch (Exception ex)
            {
                retour = false;
                MethodBase methodInfo = System.Reflection.MethodInfo.GetCurrentMethod();
                string message = methodInfo.Name + " -- " + ex.Message;
                Debug.WriteLine(message);
            }

            return retour;
        }

        /// <summary>
        /// Renomme un fichier present dans un fichier zip existant.
        /// </summary>
        public static bool ZipFichierRenomme(
            string nomFichierOrigine,
            string nomFichierDestination,
            string fichierZip)
        {
            // Returns true whenever the zip exists, whether or not nomFichierOrigine was found. It
            // returns false only when the zip is missing or an error occurs.
            bool retour = false;
            try
            {
                if (File.Exists(fichierZip))
                {
                    // Verifier si le fichier existe deja dans l'archive, sur requete du client.
                    using (ZipArchive archive = ZipFile.Open(fichierZip, ZipArchiveMode.Update))
                    {
                        // Check if the file exists in archive
                        var fichierExistant = archive.Entries.Where(f => f.Name == Path.GetFileName(nomFichierOrigine)).FirstOrDefault();
                        // Entries cannot be renamed in place. A new entry is created, the content
                        // is copied, and then the old entry is deleted. The new entry carries the
                        // current time rather than the original's.
                        if (fichierExistant != null)
                        {
                            // Rename only
                            ZipArchiveEntry nouveauFichier = archive.CreateEntry(nomFichierDestination);

                            // Copy the content
                            using (Stream originalStream = fichierExistant.Open())
                            using (Stream newStream = nouveauFichier.Open())
                            {
                                // Copy the file stream
                                originalStream.CopyTo(newStream);
                            }

                            // Delete old one
                            fichierExistant.Delete();
                        }

                        // Close archive
                    }

                    retour = true;
                }
            }
            catch (Exception ex)
            {
                retour = false;
                MethodBase methodInfo = System.Reflection.MethodInfo.GetCurrentMethod();
                string message = methodInfo.Name + " -- " + ex.Message;
                Debug.WriteLine(message);
            }

            return retour;
        }

        /// <summary>
        /// With isDossierSommetInclus true, entries are prefixed with the source folder's name;
        /// with false, its contents sit at the archive root. CreateFromDirectory throws if
        /// fichierZip already exists, so an existing zip makes this return false.
        /// </summary>
        public static bool ZipDossier(
            string dossierSource,
            string fichierZip,
            CompressionLevel niveauDeCompression = CompressionLevel.Optimal,
            bool isDossierSommetInclus = true)
        {
            bool retour = false;
            try
            {
                ZipFile.CreateFromDirectory(dossierSource, fichierZip, niveauDeCompression, isDossierSommetInclus);
                retour = true;
            }
            catch (Exception ex)
            {
                retour = false;
                MethodBase methodInfo = System.Reflection.MethodInfo.GetCurrentMethod();
                string message = methodInfo.Name + " -- " + ex.Message;
                Debug.WriteLine(message);
            }

            return retour;
        }

        /// <summary>
        /// Zip un fichier dans un fichier zip. En mode creation, le fichier zip existant est supprime avant.
        /// </summary>
        public static bool ZipUnFichier(
            string fichierAZipper, 
            string fichierZip, 
            ZipArchiveMode modeArchivage = ZipArchiveMode.Create, 
            CompressionLevel niveauDeCompression = CompressionLevel.Optimal)
        {
            bool retour = false;
            try
            {
                FileInfo fichierSource = new FileInfo(fichierAZipper);
                // Create mode fails if the zip already exists, so the zip is deleted first.
                // File.Delete does not throw when the file is absent.
                if (modeArchivage == ZipArchiveMode.Create)
                    File.Delete(fichierZip);
                   

                // The entry is named by file name only. In Update mode, an entry with the same
                // name is added again rather than replaced.
                using (ZipArchive archive = ZipFile.Open(fichierZip, modeArchivage))
                {
                    archive.CreateEntryFromFile(fichierSource.FullName, fichierSource.Name, niveauDeCompression);
                }
                retour = true;
            }
            catch (Exception ex)
            {
                retour = false;
                MethodBase methodInfo = System.Reflection.MethodInfo.GetCurrentMethod();
                string message = methodInfo.Name + " -- " + ex.Message;
                Debug.WriteLine(message);
            }

            return retour;
        }


        /// <summary>
        /// Zip un fichier dans un fichier zip sous le nom fourni. En mode creation, le fichier zip existant est supprime avant.
        /// </summary>
        public static bool ZipUnFichier(
            string fichierAZipper,
            string nomFichierDansZip,
            string fichierZip,
            ZipArchiveMode modeArchivage = ZipArchiveMode.Create,
            CompressionLevel niveauDeCompression = CompressionLevel.Optimal)
        {
            bool retour = false;
            try
            {
                FileInfo fichierSource = new FileInfo(fichierAZipper);
                if (modeArchivage == ZipArchiveMode.Create)
                    File.Delete(fichierZip);


                using (ZipArchive archive = ZipFile.Open(fichierZip, modeArchivage))
                {
                    archive.CreateEntryFromFile(fichierSource.FullName, fichierSource.Name, niveauDeCompression);
                }

                // Verifier si rename a faire
                if (nomFichierDansZip != fichierSource.Name)
                {
                    using (ZipArchive archive = ZipFile.Open(fichierZip, ZipArchiveMode.Update))
                    {
                        ZipArchiveEntry originalFile = archive.GetEntry(fichierSource.Name);
                        ZipArchiveEntry newFile = archive.CreateEntry(nomFichierDansZip);

                        using (Stream originalStream = originalFile.Open())
                        using (Stream newStream = newFile.Open())
                        {
                            // Copy the file stream
                            originalStream.CopyTo(newStream);
                        }

                        originalFile.Delete();
                    }
                }
                retour = true;
            }
            catch (Exception ex)
            {
                retour = false;
                MethodBase methodInfo = System.Reflection.MethodInfo.GetCurrentMethod();
                string message = methodInfo.Name + " -- " + ex.Message;
                Debug.WriteLine(message);
            }

            return retour;
        }

        /// <summary>
        /// Each file is stored by name only, so same-named files from different folders become two
        /// entries with the same name. An empty list still produces an archive with no entries.
        /// </summary>
        public static bool ZipListeFichier(
            IEnumerable<string> lstFichiersAZipper,
            string fichierZip,
            ZipArchiveMode modeArchivage = ZipArchiveMode.Create,
            CompressionLevel niveauDeCompression = CompressionLevel.Optimal)
        {
            bool retour = false;
            try
            {
                if (modeArchivage == ZipArchiveMode.Create)
                    if (File.Exists(fichierZip))
                    File.Delete(fichierZip);

                IEnumerable<FileInfo> lstFichier;
                // The query is lazy, so FileInfo objects are built during the loop below.
                lstFichier = from x in lstFichiersAZipper select new FileInfo(x);

                using (ZipArchive archive = ZipFile.Open(fichierZip, modeArchivage))
                {
                    foreach ( FileInfo fichier in lstFichier)
                    {
                        archive.CreateEntryFromFile(fichier.FullName, fichier.Name, niveauDeCompression);
                    }
                }
                retour = true;
            }
            catch (Exception ex)
            {
                retour = false;
                MethodBase methodInfo = System.Reflection.MethodInfo.GetCurrentMethod();
                string message = methodInfo.Name + " -- " + ex.Message;
                Debug.WriteLine(message);
            }

            return retour;
        }

        /// <summary>
        /// Recupere une info format JSON parcel a partir d'un fichier dans un zip et la transforme
        /// en info pour le programme.
        /// </summary>
        public static T GetInfoFromFichierJSONZip<T>(string nomFichierZip, string nomFichierInfo)
        {
            // Any exception from reading or deserializing yields default(T), which is null for
            // reference types.
            try
            {
                // Recupere JSON dans le fichier zip
                string chaineJSON = GetTexteInfoFromFichierJSONZip(nomFichierZip, nomFichierInfo);

                // Transforme en info pour le programme
                return TelletiaJSON.GetObjetFromJSON<T>(chaineJSON);
            }
            catch 
            {
                return default(T);
            }
        }

        /// <summary>
        /// Recupere le texte JSON d'un fichier dans un zip.
        /// </summary>
        public static string GetTexteInfoFromFichierJSONZip(string nomFichierZip, string nomFichierInfo)
        {
            // Returns an empty string when the zip or the entry is missing. FileShare.ReadWrite
            // lets the read proceed while another handle has the zip open for writing. The name
            // match is exact and case-sensitive, unlike the other lookups in this class.
            string chaineJSON = string.Empty;

            // Si le fichier existe
            if (File.Exists(nomFichierZip))
            {

                // Creer un flux de lecture a partir du fichier zip
                using (FileStream fs = new FileStream(nomFichierZip, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Ouvrir le fichier pour lecture
                    using (ZipArchive archive = new ZipArchive(fs))
                    {
                        // Recuperer info dans le fichier zip
                        var fichierAExtraire = archive.Entries.Where(x => x.Name == nomFichierInfo).FirstOrDefault();
                        if (fichierAExtraire != null)
                        {


                            // Lire le fichier INFO ASC dans le zip
                            using (StreamReader sr = new StreamReader(fichierAExtraire.Open()))
                            {
                                chaineJSON = sr.ReadToEnd();
                            }
                        }

                    }
                }
            }

            return chaineJSON;
        }

        /// <summary>
        /// Enregistre une info present en memoire en utilisant le standard JSON dans le fichier fourni.
        /// L'archive existante est remplacee.
        /// </summary>
        public static bool SetCreateFichierJSONZipFromInfo<T>(string nomFichierZip, string nomFichierInfo, T info)
        {
            // Serializer l'info
            string chaineJSON = TelletiaJSON.GetJSONFromObjet(info);

            return SetCreateFichierJSONZipFromTexteInfo(nomFichierZip, nomFichierInfo, chaineJSON);
        }

        /// <summary>
        /// Enregistre une info present en memoire en utilisant le standard JSON dans le fichier fourni.
        /// Si le fichier existe déjà, il est mis à jour avec l'information
        /// </summary>
        public static bool SetUpdateFichierJSONZipFromInfo<T>(string nomFichierZip, string nomFichierInfo, T info)
        {
            // Serializer l'info
            string chaineJSON = TelletiaJSON.GetJSONFromObjet(info);

            return SetUpdateFichierJSONZipFromTexteInfo(nomFichierZip, nomFichierInfo, chaineJSON);
        }

        /// <summary>
        /// Enregistre un texte present en memoire dans le fichier zip fourni. Il wipe le contenu précédent du fichier zip.
        /// </summary>
        public static bool SetCreateFichierJSONZipFromTexteInfo(string nomFichierZip, string nomFichierInfo, string chaineJSON)
        {
            // Order: the old zip is deleted before the new content is written, so if writing
            // throws, no zip remains.
            bool retour = false;


            // Efface l'ancien fichier zip
            if (File.Exists(nomFichierZip))
            {
                File.Delete(nomFichierZip);
            }

            // Creation d'un createur d'archive
            using (MemoryStream memoryStream = new MemoryStream())
            {

                // Creer une archive temporaire en memoire
                using (ZipArchive archive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
                {
                    // Creation entree principale
                    ZipArchiveEntry entry = archive.CreateEntry(nomFichierInfo);

                    // Creation du fichier dans l'archive
                    using (Stream fileStream = entry.Open())
                    {

                        // Ecriture du json dans le fichier
                        using (StreamWriter writer = new StreamWriter(fileStream))
                        {
                            // StreamWriter defaults to UTF-8 without a byte order mark.
                            writer.Write(chaineJSON);
                        }
                    }
                }

                // Creation du fichier zip, ecrase si deja present
                using (var fileStream = new FileStream(nomFichierZip, FileMode.Create))
                {
                    // Disposing the archive above wrote the central directory, and leaveOpen true
                    // kept memoryStream usable. Writing left the position at the end, so it must
                    // be rewound before copying.
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    memoryStream.CopyTo(fileStream);
                }

                retour = File.Exists(nomFichierZip);
            }
            return retour;
        }


        /// <summary>
        /// Enregistre un texte present en memoire dans le fichier zip fourni. Si une entree precedente avec le meme 
        /// chemin existe deja, elle est ecrasee.
        /// </summary>
        public static bool SetUpdateFichierJSONZipFromTexteInfo(string nomFichierZip, string nomFichierInfo, string chaineJSON)
        {
            // Methode par defaut creation
            bool retour = false;
            bool checkEntreeFichierZip = false;
            ZipArchiveEntry entreeExistante = null;
            // A new zip is built in Create mode and an existing one in Update mode.
            ZipArchiveMode packageArchiveMode = ZipArchiveMode.Create;

            // Si le fichier zip existe, on va modifier l'archive existant, sinon le creer.
            if ( File.Exists(nomFichierZip))
            {
                packageArchiveMode = ZipArchiveMode.Update;
            }

            // Ouverture d'un flux de travail sur un fichier
            using (FileStream fs = new FileStream(nomFichierZip, FileMode.OpenOrCreate))
            {
                // Creation d'un archive dans le fichier avec les droits selon l'existence ou non
                using (ZipArchive archive = new ZipArchive(fs, packageArchiveMode))
                {
                    // Si mode update, alors on doit detruire l'entree precedente dans l'archive zip
                    if ( packageArchiveMode == ZipArchiveMode.Update)
                    { 
                        // Check if the file exists in archive
                        entreeExistante = archive.Entries.Where(f => f.Name.ToUpper() == Path.GetFileName(nomFichierInfo).ToUpper()).FirstOrDefault();
                        // The match ignores case and folder, so "Info.json" also replaces
                        // "dir/INFO.JSON". Deleting first leaves one entry per name; only the
                        // first match is removed.
                        if (entreeExistante != null )
                        {
                            // Delete old one to create a new one
                            entreeExistante.Delete();
                        }
                    }

                    // Creation du fichier dans l'archive
                    ZipArchiveEntry nouveauFichierDansArchive = archive.CreateEntry(nomFichierInfo);
                    using (Stream fileStream = nouveauFichierDansArchive.Open())
                    {

                        // Ecriture du json dans le fichier
                        using (StreamWriter writer = new StreamWriter(fileStream))
                        {
                            writer.Write(chaineJSON);
                        }
                    }

                    // Verification d'integrité
                    if (packageArchiveMode == ZipArchiveMode.Update)
                    {
                        // Re-finds the entry after writing. Create mode cannot list entries, so
                        // success is assumed there.
                        entreeExistante = archive.Entries.Where(f => f.Name.ToUpper() == Path.GetFileName(nomFichierInfo).ToUpper()).FirstOrDefault();
                        checkEntreeFichierZip = (entreeExistante != null);
                    }
                    else
                        checkEntreeFichierZip = true;
                }

                retour = File.Exists(nomFichierZip) && checkEntreeFichierZip;
            }
            return retour;
        }

        /// <summary>
        /// Enregsitre l'info AffaireDocument dans un fichier JSON sur le disque et le met en attribut caché
        /// </summary>
        public static bool SetUpdateInfoToFichierJSONZip<T>(T infoAffaireDocument, string nomFichierInfoZip, string nomFichierInfo, bool isMiseAttributCache, bool isGestionSauvegarde, string extensionSauvegardeV1 = ".old", string extensionSauvegardeV2 = ".bak")
        {
            // Returns false on any exception. A path with no folder part is taken in the current
            // folder. Backups, when the zip exists and isGestionSauvegarde is set, follow two
            // rules. The first time, info.zip is copied to info.zip.old. Later, File.Replace
            // moves info.zip into info.zip.old and the previous .old into info.zip.bak, and the
            // new .old is copied back to info.zip. Either way info.zip is then updated in place,
            // so its other entries are kept.
            bool retour = false;
            try
            {
                // Serialiser l'info
                string chaineJSON = TelletiaJSON.GetJSONFromObjet(infoAffaireDocument);

                // Si le dossier n'existe pas, on le crée
                string dossier = Path.GetDirectoryName(Path.GetFullPath(nomFichierInfoZip));
                Directory.CreateDirectory(dossier);

                // Gerer la sauvegarde si mode selectionné
                if (File.Exists(nomFichierInfoZip))
                {
                    // Check if gestion sauvegarde
                    if (isGestionSauvegarde)
                    {
                        // Backup existing file
                        if (File.Exists(nomFichierInfoZip + extensionSauvegardeV1))
                        {
                            File.Replace(nomFichierInfoZip, nomFichierInfoZip + extensionSauvegardeV1, nomFichierInfoZip + extensionSauvegardeV2);
                            File.Copy(nomFichierInfoZip + extensionSauvegardeV1, nomFichierInfoZip);
                        }
                        else

                            File.Copy(nomFichierInfoZip, nomFichierInfoZip + extensionSauvegardeV1);
                    }
                }

                // Ecrase le fichier convertit avec les nouvelles informations (housekee)
                retour = SetUpdateFichierJSONZipFromTexteInfo(nomFichierInfoZip, nomFichierInfo, chaineJSON);

                // Mettre attribut cache si besoin
                if (retour && isMiseAttributCache)
                    TelletiaExtensions.DoAjouterAttribut(nomFichierInfoZip, FileAttributes.Hidden);

            }
            catch (Exception ex)
            {
                MethodBase methodInfo = System.Reflection.MethodInfo.GetCurrentMethod();
                string message = methodInfo.Name + " -- " + ex.Message;
                Debug.WriteLine(message);
            }

            return retour;
        }

        /// <summary>
        /// Finds out if the file indicated is contained inside of the zip file.
        /// </summary>
        /// <returns>True if file exist inside of zip file</returns>
        public static bool IsFileExistInZip(string nomFichierZip, string nomFichier)
        {
            // Default return value
            bool retour = false;

            // Check if the file exists in the first place
            if (File.Exists(nomFichierZip))
            {
                try
                {
                    ZipArchiveEntry fichierAExtraire = null;

                    using (ZipArchive archive = ZipFile.OpenRead(nomFichierZip))
                    {
                        // The match ignores case and the folder part. A missing or unreadable zip
                        // gives false.
                        fichierAExtraire = archive.Entries.Where(f => f.Name.ToUpper() == Path.GetFileName(nomFichier).ToUpper()).FirstOrDefault();
                        retour = (fichierAExtraire != null);
                    }
                }
                catch (Exception ex)
                {
                    MethodBase methodInfo = System.Reflection.MethodInfo.GetCurrentMethod();
                    string message = methodInfo.Name + " -- " + ex.Message;
                    Debug.WriteLine(message);
                }
            }

            return retour;
        }

        /// <summary>
        /// Zip un bloc de texte et le retourne sous forme d'une chaine de caratcere encodée en base64
        /// </summary>
        public static string GetZipStringFromString(string chaine)
        {
            try
            {
                // The result is a base64 zip holding one entry, "data.txt", written as UTF-8.
                // Returns null on error.
                using (var ms = new MemoryStream())
                {
                    using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                    {
                        ZipArchiveEntry entry = zip.CreateEntry("data.txt");
                        using (Stream os = entry.Open())
                        using (var sw = new StreamWriter(os))
                        {
                            sw.Write(chaine);
                        }
                    }
                    // ToArray must follow disposal of the archive, which writes the central
                    // directory. leaveOpen keeps ms alive for that.
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
            catch (Exception ex)
            {
                MethodBase methodInfo = System.Reflection.MethodInfo.GetCurrentMethod();
                QuabeTec.SetMatomoError(MatomoError.DecryptJSON, methodInfo.Name, "Erreur lors de la décompression de la chaine JSON zippé JSON : " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Dezippe une chaine de caractere encodée en base64 et retourne le texte du premier fichier
        /// </summary>
        public static string GetStringFromZipString(string base64EncodedString)
        {
            try
            {
                byte[] data = Convert.FromBase64String(base64EncodedString);
                using (MemoryStream ms = new MemoryStream(data))
                using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Read))
                {
                    // Only the first entry is read, whatever its name. An empty archive or invalid
                    // base64 returns null.
                    var entry = zip.Entries.FirstOrDefault();
                    if (entry != null)
                    {
                        using (Stream os = entry.Open())
                        using (var sr = new StreamReader(os))
                        {
                            return sr.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MethodBase methodInfo = System.Reflection.MethodInfo.GetCurrentMethod();
                QuabeTec.SetMatomoError(MatomoError.DecryptJSON, methodInfo.Name, "Erreur lors de la décompression de la chaine JSON zippé JSON : " + ex.Message);
            }

            return null;
        }
    }
}
