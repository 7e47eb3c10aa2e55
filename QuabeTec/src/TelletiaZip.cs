namespace QuabeTec
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.IO.Compression;
    using System.Diagnostics;
    using QuabeTec;

    //**********************************************************************************************************************
    // Fonctionnalités sur les Zip
    //**********************************************************************************************************************
    public static class TelletiaZip
    {
        //**********************************************************************************************************************
        // Permet d'extraire un fichier zip dans un sous-dossier portant le même nom que le zip (sans extension)
        //**********************************************************************************************************************
        public static bool UnzipFichier(string fichierZip, bool isSuppressionSousDossierAvantDecompression = false)
        {
            bool retour = false;

            try
            {
                FileInfo infoFichierZip = new FileInfo(fichierZip);

                // Example: "C:\in\lot.zip" is extracted into "C:\in\lot".
                string dossierDestination = Path.Combine(infoFichierZip.DirectoryName, Path.GetFileNameWithoutExtension(fichierZip));

                // Deleting first avoids the IOException ExtractToDirectory raises when a file it
                // writes already exists.
                if (isSuppressionSousDossierAvantDecompression)
                    if (Directory.Exists(dossierDestination))
                    {
                        // Permet de supprimer le dossier de destination de l'extraction si un dossier de même nom existe déjà
                        // Par précaution cela est désactivé par défaut
                        Directory.Delete(dossierDestination, true);
                    }

                Directory.CreateDirectory(dossierDestination);

                ZipFile.ExtractToDirectory(fichierZip, dossierDestination);

                retour = true;
            }
            catch (Exception ex)
            {
                retour = false;

                MethodBase methode = System.Reflection.MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methode.Name + " -- " + ex.Message);
            }

            return retour;
        }
        #region Méthode UnzipToutFichier
        /// <summary>
        /// Permet d'extraire une archive Zip dans les dossiers de chemins indiqués dans le contenu de l'archive
        /// </summary>
        /// <param name="fichierZip">Nom du fichier zip</param>
        // L'extraction concerne toujours tous les fichiers de l'archive.
        // Par défaut le fichier est écrasé dans le dossier de destination s'il existe déjà dans ce dossier et s'il est plus récent dans le zip que sur le disque

        public static bool UnzipToutFichier(string fichierZip, string dossierRacineDestination, TelletiaZip.Overwrite overwriteMethod = Overwrite.SiPlusRecent)
        {
            bool retour = true;

            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(fichierZip))
                {
                    foreach (ZipArchiveEntry x in archive.Entries)
                    {
                        // FullName est le nom complet du fichier stocké dans l'archive
                        // Si le chemin contient des sous-dossiers, les sous-dossiers sont extraits
                        // Chaque entrée est extraite, même après un échec, qui rend le retour faux
                        retour = UnZipFichier(x, dossierRacineDestination, overwriteMethod) && retour;
                    }
                }
            }
            catch (Exception ex)
            {
                retour = false;

                MethodBase methode = System.Reflection.MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methode.Name + " -- " + ex.Message);
            }

            return retour;
        }
        #endregion
        #region Méthode GetListeFichiersDestinationZip
        /// <summary>
        /// Retourne la liste des fichiers contenus dans un zip avec leurs dossiers de destination
        /// </summary>
        /// <param name="fichierZip">Nom du fichier zip</param>
        /// <param name="dossierRacineDestination">Dossier de destination</param>
        public static List<string> GetListeFichiersDestinationZip(string fichierZip, string dossierRacineDestination = "")
        {
            List<string> retour = new List<string>();

            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(fichierZip))
                {
                    foreach (ZipArchiveEntry x in archive.Entries)
                    {
                        // The entry's full name is joined to the folder, so sub-folders are kept
                        // as ExtractToDirectory writes them; folder entries yield their folder. On
                        // error the list gathered so far is returned.
                        retour.Add(Path.Combine(dossierRacineDestination, x.FullName));
                    }
                }
            }
            catch (Exception ex)
            {
                MethodBase methode = System.Reflection.MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methode.Name + " -- " + ex.Message);
            }

            return retour;
        }
        #endregion
        #region Méthode UnzipUnFichier
        /// <summary>
        /// Permet d'extraire un fichier d'une archive Zip dans un dossier en indiquant son nom comme présent dans le zip
        /// </summary>
        /// <param name="fichierZip">Nom du fichier d'archive</param>
        /// <param name="nomFichierAExtraire">Nom du fichier à extraire (présent dans l'archive)</param>
        /// <param name="dossierRacineDestination">Dossier de destination du fichier extrait</param>
        // Par défaut le fichier est écrasé dans le dossier de destination s'il existe déjà dans ce dossier et s'il est plus récent dans le zip que sur le disque
        // Si le chemin contient des sous-dossiers, les sous-dossiers sont créés.
        public static bool UnzipUnFichier(string fichierZip, string nomFichierAExtraire, string dossierRacineDestination, TelletiaZip.Overwrite overwriteMethod = Overwrite.SiPlusRecent)
        {
            bool retour = false;

            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(fichierZip))
                {
                    // Le seul fichier présent dans l'archive avec un nom identique
                    ZipArchiveEntry a = archive.Entries.Where(f => f.Name == Path.GetFileName(nomFichierAExtraire)).FirstOrDefault();
                    if (a != null)
                    {
                        retour = UnZipFichier(a, dossierRacineDestination, overwriteMethod);
                    }
                }
            }
            catch (Exception ex)
            {
                retour = false;

                MethodBase methode = System.Reflection.MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methode.Name + " -- " + ex.Message);
            }

            return retour;
        }
        #endregion
        #region Méthode UnZipFichier
        /// <summary>
        /// Permet d'extraire un fichier d'une archive Zip dans un dossier en indiquant son nom comme présent dans le zip
        /// </summary>
        /// <param name="zipFichierAExtraire">Un objet ZipArchiveEntry tel que contenu dans un objet ZipArchive</param>
        /// <param name="dossierRacineDestination">Dossier de destination du fichier extrait</param>
        // Par défaut le fichier est écrasé dans le dossier de destination s'il existe déjà dans ce dossier et s'il est plus récent dans le zip que sur le disque
        // Si le chemin contient des sous-dossiers, les sous-dossiers sont créés.

        public static bool UnZipFichier(ZipArchiveEntry zipFichierAExtraire, string dossierRacineDestination, TelletiaZip.Overwrite overwriteMethod = Overwrite.SiPlusRecent)
        {
            bool retour = false;
            try
            {
                string nomFichier = Path.Combine(dossierRacineDestination, zipFichierAExtraire.FullName);

                // Entries whose FullName holds ".." segments or a rooted path would resolve
                // outside the destination folder; such entries are refused here, the exception is
                // caught below and the method returns false without writing anything.
                if (!IsCheminDansDossier(nomFichier, dossierRacineDestination))
                {
                    throw new IOException("L'entrée sort du dossier de destination : " + zipFichierAExtraire.FullName);
                }

                string dossierCible = Path.GetDirectoryName(Path.GetFullPath(nomFichier));
                // Creates every missing folder named in the entry path, so entries stored under
                // sub-folders can be written.
                Directory.CreateDirectory(dossierCible);

                // Une entrée de dossier (Name vide) n'a que le dossier, créé ci-dessus
                if (string.IsNullOrEmpty(zipFichierAExtraire.Name)) return true;

                switch (overwriteMethod)
                {
                    case Overwrite.Toujours:
                        // On enlève l'attribut lecture seule s'il l'a, pour permettre l'extraction (l'écrasement dans ce cas)
                        if (File.Exists(nomFichier))
                        {
                            // Overwriting a read-only file throws, so the attribute is cleared
                            // before ExtractToFile is called with overwrite set to true.
                            File.SetAttributes(nomFichier, File.GetAttributes(nomFichier).EnleverAttributs(FileAttributes.ReadOnly));
                        }

                        // On écrase le fichier s'il existe
                        zipFichierAExtraire.ExtractToFile(nomFichier, true);
                        break;

                    case Overwrite.SiPlusRecent:
                        // Extraction happens when the disk file is missing or strictly older than
                        // the entry. Equal timestamps leave the disk file as it is.
                        if (!File.Exists(nomFichier) || File.GetLastWriteTime(nomFichier) < zipFichierAExtraire.LastWriteTime)
                        {
                            // On enlève l'attribut lecture seule s'il l'a, pour permettre l'extraction (l'écrasement dans ce cas)
                            if (File.Exists(nomFichier))
                            {
                                File.SetAttributes(nomFichier, File.GetAttributes(nomFichier).EnleverAttributs(FileAttributes.ReadOnly));
                            }

                            // On écrase le fichier s'il existe
                            zipFichierAExtraire.ExtractToFile(nomFichier, true);
                        }
                        break;
                    case Overwrite.Jamais:
                        if (!File.Exists(nomFichier))
                        {
                            zipFichierAExtraire.ExtractToFile(nomFichier);
                        }
                        break;
                }

                // The result only says whether a file exists at the target path afterwards. With
                // Jamais or SiPlusRecent an existing file that was left untouched still gives
                // true.
                retour = File.Exists(nomFichier);
            }
            catch (Exception ex)
            {
                retour = false;

                MethodBase methode = System.Reflection.MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methode.Name + " -- " + ex.Message);
            }

            return retour;
        }
        #endregion
        private static bool IsCheminDansDossier(string chemin, string dossier)
        {
            // An empty or null folder is treated as the current directory. A trailing separator is
            // added so that a prefix test on "C:\data" cannot accept "C:\database\x.txt"; with
            // "C:\data\" that path no longer matches.
            string dossierComplet = Path.GetFullPath(string.IsNullOrEmpty(dossier) ? "." : dossier);
            if (!dossierComplet.EndsWith(Path.DirectorySeparatorChar.ToString()) && !dossierComplet.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                dossierComplet += Path.DirectorySeparatorChar;
            }

            string cheminComplet = Path.GetFullPath(chemin);
            // The comparison ignores case, so "C:\Data\" and "c:\data\" count as the same folder.
            return cheminComplet.StartsWith(dossierComplet, StringComparison.OrdinalIgnoreCase);
        }
        #region Méthode ZipFichierRemplace
        public static bool ZipFichierRemplace(string fichierSource, string fichierArchive, string fichierZip, CompressionLevel niveauDeCompression = CompressionLevel.Optimal)
        {
            // fichierSource > le fichier à extraire du dossier local
            // fichierArchive > ce qui sera vu dans le zip comme fichier.ext est le fichier remplacé
            // fichierZip > le fichier d'archive Zip
            bool retour = false;
            try
            {
                ZipArchiveMode modeArchivage = ZipArchiveMode.Create;
                // Update mode requires an existing file; a new archive has to be opened in Create
                // mode.
                if (File.Exists(fichierZip)) modeArchivage = ZipArchiveMode.Update;

                using (ZipArchive archive = ZipFile.Open(fichierZip, modeArchivage))
                {
                    // The old entry is matched by file name only; only the first match is removed
                    // before the new one is added under the full fichierArchive path. A new
                    // archive (Create mode) cannot list its entries and holds none.
                    ZipArchiveEntry a = modeArchivage == ZipArchiveMode.Create ? null : archive.Entries.Where(f => f.Name == Path.GetFileName(fichierArchive)).FirstOrDefault();
                    if (a != null)
                    {
                        a.Delete();
                    }

                    archive.CreateEntryFromFile(fichierSource, fichierArchive, niveauDeCompression);
                }
                retour = true;
            }
            catch (Exception ex)
            {
                retour = false;

                MethodBase methode = System.Reflection.MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methode.Name + " -- " + ex.Message);
            }
            return retour;
        }
        #endregion
        #region Méthode ZipFichierRenomme
        public static bool ZipFichierRenomme(string nomFichierOrigine, string nomFichierDestination, string fichierZip)
        {
            // fichierZip > le fichier d'archive Zip
            bool retour = false;

            try
            {
                if (File.Exists(fichierZip))
                {
                    using (ZipArchive archive = ZipFile.Open(fichierZip, ZipArchiveMode.Update))
                    {
                        // ZipArchiveEntry cannot be renamed, so the data is copied to a new entry
                        // and the old one deleted. The new entry gets default compression and the
                        // current time as its write time.
                        ZipArchiveEntry entryAConserver = archive.Entries.Where(f => f.Name == Path.GetFileName(nomFichierOrigine)).FirstOrDefault();
                        if (entryAConserver != null)
                        {

                            // Create a new entry with the desired name
                            ZipArchiveEntry newEntry = archive.CreateEntry(nomFichierDestination);

                            using (Stream original = entryAConserver.Open())
                            using (Stream destination = newEntry.Open())
                            {
                                original.CopyTo(destination);
                            }

                            // Remove the old entry
                            entryAConserver.Delete();
                        }
                    }
                    // True is also returned when no entry matched and nothing was renamed; false
                    // is returned only when the archive is missing or an error occurs.
                    retour = true;
                }
            }
            catch (Exception ex)
            {
                retour = false;

                MethodBase methode = System.Reflection.MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methode.Name + " -- " + ex.Message);
            }

            return retour;
        }
        #endregion
        #region Méthode ZipDossier
        public static bool ZipDossier(string dossierSource, string fichierZip, CompressionLevel niveauDeCompression = CompressionLevel.Optimal, bool isDossierSommetInclus = true)
        {
            // dossierSource > le dossier à mettre dans l'archive zip
            // fichierZip > le fichier d'archive Zip
            bool retour = false;
            try
            {
                // On crée l'archive
                ZipFile.CreateFromDirectory(dossierSource, fichierZip, niveauDeCompression, isDossierSommetInclus);
                retour = true;
            }
            catch (Exception ex)
            {
                retour = false;

                MethodBase methode = System.Reflection.MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methode.Name + " -- " + ex.Message);
            }
            return retour;
        }
        #endregion
        #region Méthode ZipUnFichier
        public static bool ZipUnFichier(string fichierAZipper, string fichierZip, ZipArchiveMode modeArchivage = ZipArchiveMode.Create, CompressionLevel niveauDeCompression = CompressionLevel.Optimal)
        {
            // fichierAZipper > le fichier du dossier local à mettre dans le zip
            // fichierZip > le fichier d'archive Zip
            bool retour = false;
            try
            {
                FileInfo fi = new FileInfo(fichierAZipper);

                // File.Delete does nothing on a missing file, so Create mode always starts from an
                // empty archive; any other mode keeps the existing file.
                if (modeArchivage == ZipArchiveMode.Create) File.Delete(fichierZip);

                using (ZipArchive archive = ZipFile.Open(fichierZip, modeArchivage))
                {
                    archive.CreateEntryFromFile(fi.FullName, fi.Name, niveauDeCompression);
                }
                retour = true;
            }
            catch (Exception ex)
            {
                retour = false;

                MethodBase methode = System.Reflection.MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methode.Name + " -- " + ex.Message);
            }
            return retour;
        }
        /// <summary>
        /// Permet d'ajouter un fichier dans une archive avec un nom différent de l'original
        /// </summary>
        /// <param name="fichierAZipper">Chemin du fichier à ajouter</param>
        /// <param name="nomFichierDansZip">Le nom du fichier dans le Zip</param>

        public static bool ZipUnFichier(string fichierAZipper, string nomFichierDansZip, string fichierZip, ZipArchiveMode modeArchivage = ZipArchiveMode.Create, CompressionLevel niveauDeCompression = CompressionLevel.Optimal)
        {
            // fichierAZipper > le fichier du dossier local à mettre dans le zip
            // fichierZip > le fichier d'archive Zip
            bool retour = false;
            try
            {
                FileInfo fi = new FileInfo(fichierAZipper);

                if (modeArchivage == ZipArchiveMode.Create) File.Delete(fichierZip);

                using (ZipArchive archive = ZipFile.Open(fichierZip, modeArchivage))
                {
                    archive.CreateEntryFromFile(fi.FullName, fi.Name, niveauDeCompression);
                }

                // The file is first stored under its own name, then copied to the requested name
                // in a second pass, with default compression, and the first entry is deleted.
                if (nomFichierDansZip != fi.Name)
                {
                    // Create a stream for the new entry in the archive
                    // Copy the file to the ZIP archive
                    using (ZipArchive archive = ZipFile.Open(fichierZip, ZipArchiveMode.Update))
                    {
                        // In Update mode an archive that already held an entry of this name may
                        // hold two after the add, and GetEntry returns only one of them.
                        var entryAConserver = archive.GetEntry(fi.Name);
                        var newEntry = archive.CreateEntry(nomFichierDansZip);

                        using (var originalStream = entryAConserver.Open())
                        using (var destinationStream = newEntry.Open())
                        {
                            originalStream.CopyTo(destinationStream);
                        }

                        entryAConserver.Delete();
                    }


                }

                retour = true;
            }
            catch (Exception ex)
            {
                retour = false;

                MethodBase methode = System.Reflection.MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methode.Name + " -- " + ex.Message);
            }
            return retour;
        }
        #endregion
        #region Méthode ZipListeFichier
        public static bool ZipListeFichier(IEnumerable<string> lstFichiersAZipper, string fichierZip, ZipArchiveMode modeArchivage = ZipArchiveMode.Create, CompressionLevel niveauDeCompression = CompressionLevel.Optimal)
        {
            // lstFichiersAZipper > les fichiers du dossier local à mettre dans le zip
            // fichierZip > le fichier d'archive Zip
            bool retour = false;
            try
            {
                // Create mode needs a file that does not exist yet, so a previous archive is
                // removed first.
                if (modeArchivage == ZipArchiveMode.Create) if (File.Exists(fichierZip)) File.Delete(fichierZip);

                // Récupérer les objets FileInfo pour chaque fichier dans la liste fichiersAZipper
                IEnumerable<FileInfo> lstFileInfos = lstFichiersAZipper.Select(x => new FileInfo(x));

                using (ZipArchive archive = ZipFile.Open(fichierZip, modeArchivage))
                {
                    // Ajouter le fichier à l'archive ZIP
                    foreach (FileInfo fi in lstFileInfos)
                    {
                        // Entries take the bare file name, so two source files with the same name
                        // in different folders give two entries with one name.
                        archive.CreateEntryFromFile(fi.FullName, fi.Name, niveauDeCompression);
                    }

                }
                retour = true;
            }
            catch (Exception ex)
            {
                retour = false;
                MethodBase methode = System.Reflection.MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methode.Name + " -- " + ex.Message);
            }
            return retour;
        }
        #endregion
        #region Méthode GetInfoFromFichierJSONZip<T>
        public static T GetInfoFromFichierJSONZip<T>(string nomFichierZip, string nomFichierInfo)
        {
            try
            {
                string chaineEnJson = GetTexteInfoFromFichierJSONZip(nomFichierZip, nomFichierInfo);
                return TelletiaJSON.GetObjetFromJSON<T>(chaineEnJson);

            }
            catch
            {
                // Any failure, including a missing archive, an absent entry or invalid JSON, gives
                // default(T): null for reference types.
                return default;
            }
        }
        #endregion
        #region Méthode GetTexteInfoFromFichierJSONZip
        public static string GetTexteInfoFromFichierJSONZip(string nomFichierZip, string nomFichierInfo)
        {
            // Le fichier du nom indiqué doit exister dans le ZIP
            string retour = string.Empty;
            if (File.Exists(nomFichierZip))
            {
                // FileShare.ReadWrite lets the archive be read while another process has it open
                // for writing.
                using (FileStream fs = new FileStream(nomFichierZip, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (ZipArchive archive = new ZipArchive(fs))
                    {
                        // Le seul fichier présent dans l'archive avec un nom identique
                        ZipArchiveEntry a = archive.Entries.Where(x => x.Name == nomFichierInfo).FirstOrDefault();
                        if (a != null)
                        {
                            using (StreamReader reader = new StreamReader(a.Open()))
                            {
                                retour = reader.ReadToEnd();
                            }
                        }
                    }
                }
            }
            // An empty string is returned when the archive or the entry is missing.
            return retour;
        }
        #endregion
        #region Méthode SetCreateFichierJSONZipFromInfo<T>
        public static bool SetCreateFichierJSONZipFromInfo<T>(string nomFichierZip, string nomFichierInfo, T info)
        {
            string chaineJSON = TelletiaJSON.GetJSONFromObjet<T>(info);
            return SetCreateFichierJSONZipFromTexteInfo(nomFichierZip, nomFichierInfo, chaineJSON);
        }
        #endregion
        #region Méthode SetUpdateFichierJSONZipFromInfo<T>
        public static bool SetUpdateFichierJSONZipFromInfo<T>(string nomFichierZip, string nomFichierInfo, T info)
        {
            string chaineJSON = TelletiaJSON.GetJSONFromObjet<T>(info);
            return SetUpdateFichierJSONZipFromTexteInfo(nomFichierZip, nomFichierInfo, chaineJSON);
        }
        #endregion
        #region Méthode SetCreateFichierJSONZipFromTexteInfo
        public static bool SetCreateFichierJSONZipFromTexteInfo(string nomFichierZip, string nomFichierInfo, string chaineJSON)
        {
            bool retour = false;

            // Si le fichier existe on l'écrase car on est en mode création
            if (File.Exists(nomFichierZip))
            {
                // In creation mode any previous archive is removed, so entries it held are lost.
                File.Delete(nomFichierZip);
            }

            // Crée un objet MemoryStream pour stocker l'archive dans la mémoire
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // Crée l'archive ZIP dans le MemoryStream
                using (ZipArchive archive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
                {
                    // Crée le fichier JSON dans l'archive
                    ZipArchiveEntry entry = archive.CreateEntry(nomFichierInfo);
                    using (Stream entryStream = entry.Open())
                    {
                        using (StreamWriter streamWriter = new StreamWriter(entryStream))
                        {
                            streamWriter.Write(chaineJSON);
                        }
                    }
                }

                // Écrit le contenu du MemoryStream sur le disque
                using (FileStream fileStream = new FileStream(nomFichierZip, FileMode.Create))
                {
                    // The stream is at its end after the archive is written; it must be rewound or
                    // nothing would be copied.
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    memoryStream.CopyTo(fileStream);
                }

                retour =  File.Exists(nomFichierZip);
            }

            return retour;
        }
        #endregion
        #region Méthode SetUpdateFichierJSONZipFromTexteInfo
        public static bool SetUpdateFichierJSONZipFromTexteInfo(string nomFichierZip, string nomFichierInfo, string chaineJSON)
        {
            bool retour = false;
            bool isNouveauFichier = false;

            ZipArchiveEntry entry = null;

            // Par défaut Mode Création
            ZipArchiveMode modeArchivage = ZipArchiveMode.Create;

            // Si le fichier existe on se met en mode mise à jour
            if (File.Exists(nomFichierZip))
            {
                modeArchivage = ZipArchiveMode.Update;
            }

            // Crée l'archive ZIP dans le FileStream
            using (FileStream fs = new FileStream(nomFichierZip, FileMode.OpenOrCreate))  // FileStream est seul à pouvoir lire le contenu
            {
                using (ZipArchive archive = new ZipArchive(fs, modeArchivage))
                {
                    // En mode MAJ si le fichier existe on le supprime du ZIP pour le recréer ensuite
                    if (modeArchivage == ZipArchiveMode.Update)
                    {
                        // Récupérer l'entry et la supprimer
                        entry = archive.Entries.Where(f => f.Name.ToUpper() == Path.GetFileName(nomFichierInfo).ToUpper()).FirstOrDefault();
                        if (entry != null)
                        {
                            entry.Delete();
                        }
                    }

                    // Crée ou recrée le fichier JSON dans l'archive
                    entry = archive.CreateEntry(nomFichierInfo);
                    using (Stream entryStream = entry.Open())
                    {
                        using (StreamWriter streamWriter = new StreamWriter(entryStream))
                        {
                            streamWriter.Write(chaineJSON);
                        }
                    }

                    // Tester s'il est dans la liste pour boolean valide ou non
                    if (modeArchivage == ZipArchiveMode.Update)
                    {
                        // After rewriting, the entry is looked up again so that the result
                        // confirms it is present in the archive.
                        entry = archive.Entries.Where(f => f.Name.ToUpper() == Path.GetFileName(nomFichierInfo).ToUpper()).FirstOrDefault();
                        isNouveauFichier = entry != null;
                    }
                    else
                        isNouveauFichier = true;
                }

                // The archive has been disposed, and thus flushed, before this check runs.
                retour = File.Exists(nomFichierZip) && isNouveauFichier;
            }

            return retour;
        }
        #endregion
        #region Méthode SetUpdateInfoToFichierJSONZip
        public static bool SetUpdateInfoToFichierJSONZip<T>(T infoAffaireDocument, string nomFichierInfoZip, string nomFichierInfo, bool isMiseAttributCache, bool isGestionSauvegarde, string extensionSauvegardeV1=".old", string extensionSauvegardeV2=".bak")
        {
            bool retour = false;
            try
            {
                string json = TelletiaJSON.GetJSONFromObjet<T> (infoAffaireDocument);

                // S'assurer de la création du dossier s'il n'existe pas
                // A bare file name is taken in the current folder.
                string dossierFichierInfo = Path.GetDirectoryName(Path.GetFullPath(nomFichierInfoZip));
                Directory.CreateDirectory(dossierFichierInfo);

                // S'il existe on sauvegarde l'info sous le nom V1
                if (File.Exists(nomFichierInfoZip))
                {
                    if (isGestionSauvegarde)
                    {
                        // The current file becomes the V1 copy and the previous V1 becomes V2.
                        // File.Replace consumes the main file, so it is copied back from V1 and
                        // the write that follows keeps the archive's other entries.
                        if (File.Exists(nomFichierInfoZip + extensionSauvegardeV1)) { File.Replace(nomFichierInfoZip, nomFichierInfoZip + extensionSauvegardeV1, nomFichierInfoZip + extensionSauvegardeV2); File.Copy(nomFichierInfoZip + extensionSauvegardeV1, nomFichierInfoZip); }
                        else File.Copy(nomFichierInfoZip, nomFichierInfoZip + extensionSauvegardeV1);
                    }
                }

                // Dans tous les cas on fait la sauvegarde sous le bon nom de fichier pour la prochaine fois
                retour = SetUpdateFichierJSONZipFromTexteInfo(nomFichierInfoZip, nomFichierInfo, json);

                // Si succès on fige la sauvegarde
                if (retour & isMiseAttributCache) TelletiaExtensions.DoAjouterAttribut(nomFichierInfoZip, FileAttributes.Hidden);
            }
            catch (Exception ex)
            {
                // On trace l'exception
                MethodBase methode = System.Reflection.MethodInfo.GetCurrentMethod();
                Debug.WriteLine(methode.Name + " -- " + ex.Message);
            }

            return retour;
        }
        #endregion
        #region Méthode IsFileExistInZip
        public static bool IsFileExistInZip(string nomFichierZip, string nomFichier)
        {
            bool retour = false;

            if (File.Exists(nomFichierZip))
            {
                try
                {
                    ZipArchiveEntry a = null;
                    using (ZipArchive archive = ZipFile.OpenRead(nomFichierZip))
                    {
                        // Le seul fichier présent dans l'archive avec un nom identique
                        a = archive.Entries.Where(f => f.Name.ToUpper() == Path.GetFileName(nomFichier).ToUpper()).FirstOrDefault();
                        retour = a != null;
                    }
                }
                catch (Exception ex)
                {
                    MethodBase methode = System.Reflection.MethodInfo.GetCurrentMethod();
                    Debug.WriteLine(methode.Name + " -- " + ex.Message);
                }
            }

            return retour;
        }
        #endregion
        #region Méthode GetZipStringFromString
        public static string GetZipStringFromString(string chaine)
        {
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
                    {
                        // The payload is always stored as a single entry named "data.txt".
                        var entry = archive.CreateEntry("data.txt");
                        using (var entryStream = entry.Open())
                        using (var writer = new StreamWriter(entryStream))
                        {
                            writer.Write(chaine);
                        }
                    }

                    // ToArray is taken after the archive is disposed, so the central directory is
                    // included; leaveOpen keeps the stream usable for it.
                    return Convert.ToBase64String(memoryStream.ToArray());
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("Erreur lors de la compression de la chaine : " + ex.Message);
            }

            return null;
        }
        #endregion
        #region Méthode GetStringFromZipString
        public static string GetStringFromZipString(string base64EncodedString)
        {
            try
            {
                // Invalid Base64 or a non-zip payload is caught and gives null, as does an archive
                // without entries.
                byte[] compressedBytes = Convert.FromBase64String(base64EncodedString);

                using (var memoryStream = new MemoryStream(compressedBytes))
                {
                    using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Read))
                    {
                        // Only the first entry is read, matching the single entry written by
                        // GetZipStringFromString.
                        var entry = archive.Entries.FirstOrDefault();
                        if (entry != null)
                        {
                            using (var entryStream = entry.Open())
                            using (var reader = new StreamReader(entryStream))
                            {
                                return reader.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erreur lors de la décompression de la chaine : " + ex.Message);
            }

            return null;
        }
        #endregion
        /// <summary>
        /// SiPlusRecent is the default for every extraction method.
        /// </summary>
        public enum Overwrite
        {
            /// <summary>
            /// Écrase le fichier existant s'il existe au même endroit d'archive
            /// </summary>
            Toujours,
            /// <summary>
            /// Écrase le fichier existant s'il existe au même endroit et s'il est plus récent
            /// </summary>
            SiPlusRecent,
            /// <summary>
            /// N'écrit pas s'il existe déjà
            /// </summary>
            Jamais
        }
    }
}
