/*
 * Keeps an INI file in memory as a case-insensitive dictionary from section name to that section's
 * raw lines, including key=value pairs, comments and blank lines. LoadFromFile reads the file's
 * lines and SetToDictionary splits them at each bracketed header. The readers and writers then
 * work only on the dictionary, and SaveToFile rebuilds the lines with GetFromDictionary and
 * rewrites the whole file. Nothing reaches disk until SaveToFile is called. Three flags change
 * behaviour: comment filtering and blank-line filtering in the section readers, and quoting of
 * values in WriteString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SvcSoMatomo
{
    public class TelletiaINI
    {
        /// <summary>
        /// Raw file lines from the last load or save; they only pass between the file and DicIni.
        /// </summary>
        private List<string> _LstIni ;
        /// <summary>
        /// Section names in file order from the last SetToDictionary, with duplicates included.
        /// </summary>
        private List<string> _LstSection ;
        /// <summary>
        /// Maps each section name to its lines, without the header line. Being a public field, it
        /// is replaced by a new dictionary in RemplacerDansNomSection, so a reference kept by a
        /// caller can stop matching this object's contents.
        /// </summary>
        public Dictionary<string, List<string>> DicIni ;

        /// <summary>
        /// Read by ReadSectionValues and the readers built on it to drop lines starting with ';';
        /// ReadString does not use it.
        /// </summary>
        public bool IsEnleverCommentaire { get => _IsEnleverCommentaire; set => _IsEnleverCommentaire = value; }
        /// <summary>
        /// Read by ReadSectionValues to drop lines that are empty or hold only spaces.
        /// </summary>
        public bool IsEnleverLigneVide { get => _IsEnleverLigneVide; set => _IsEnleverLigneVide = value; }
        /// <summary>
        /// When true, WriteString wraps each value in double quotes; ReadString and
        /// ReadSectionOnlyValues strip them again.
        /// </summary>
        public bool IsForcerGuillemet { get => _IsForcerGuillemet; set => _IsForcerGuillemet = value; }

        private bool _IsEnleverCommentaire = true;
        private bool _IsEnleverLigneVide = true;
        private bool _IsForcerGuillemet =  false;

        public TelletiaINI()
        {
            _LstIni = new List<string>();
            _LstSection = new List<string>();
            // The invariant-culture, case-insensitive comparer makes every section lookup, rename
            // and merge ignore case, so [Main] and [MAIN] are one section.
            DicIni = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
        }

        // readers

        /// <summary>
        /// Retourne une chaîne d'uen clef et d'une section
        /// </summary>
        /// <param name="section"></param>
        /// <param name="identifiant"></param>
        /// <param name="defaut"></param>
        public string ReadString(string section, string identifiant, string defaut)
        {
            // A missing section or key returns the default unchanged.
            string final = defaut;

            if (DicIni.ContainsKey(section))
            {
                List<string> lstSection = DicIni[section];
                for (int i = 0; i < lstSection.Count; i++)
                {
                    // The first line whose trimmed, upper-cased text begins with the key and '='
                    // wins, so "Port=80" matches key "port" but "Port = 80" does not. The value is
                    // the text after the first '=', trimmed, with surrounding double quotes
                    // removed.
                    if (lstSection[i].Trim().ToUpper().StartsWith(string.Format("{0}=", identifiant.ToUpper())))
                    {
                        int position = lstSection[i].IndexOf("=");

                        if (position != -1)
                            final = lstSection[i].Substring(position + 1).Trim().Trim(new char[] { '"' });
                        break;
                    }
                }

            }

            return final;
        }

        /// <summary>
        /// Retourne un booleen d'uen clef et d'une section
        /// </summary>
        /// <param name="section"></param>
        /// <param name="identifiant"></param>
        /// <param name="defaut"></param>
        public bool ReadBool(string section, string identifiant, bool defaut)
        {
            bool final = defaut;
            int valDeFaut = 1;
            if (defaut == false) valDeFaut = 0;

            // The default is passed as 1 or 0 so ReadInteger can fall back on it. Afterwards only
            // exactly 1 means true: 2 or -1 gives false, while text such as "yes" fails the
            // integer check and gives the default back.
            long resultat = ReadInteger(section, identifiant, valDeFaut);

            if (resultat == 1)
            {
                final = true;
            }
            else
            {
                final = false;
            }
            return final;
        }

        public long ReadInteger(string section, string identifiant, long defaut)
        {
            long final = defaut;
            // The default goes in as text, so a missing key parses back to it. The pattern allows
            // only an optional minus followed by digits, so "+5", "5.0" or "" keep the default,
            // and TryParse also keeps it when the digits overflow long.
            string strenint = ReadString(section, identifiant, defaut.ToString()).Trim();
            Regex regex = new Regex(@"^-[0-9]+$|^[0-9]+$");
            if (regex.Match(strenint.Trim()).Success)
            {
                long retour;
                bool converti = long.TryParse(strenint, out retour);
                if (converti)
                    final = retour;
            }
            return final;
        }

        public int ReadInteger(string section, string identifiant, int defaut)
        {
            int final = defaut;
            // Same as the long version; digits past the int range, such as 3000000000, fail
            // TryParse and give the default.
            string strenint = ReadString(section, identifiant, defaut.ToString()).Trim();
            Regex regex = new Regex(@"^-[0-9]+$|^[0-9]+$");
            if (regex.Match(strenint.Trim()).Success)
            {
                int retour;
                bool converti = int.TryParse(strenint, out retour);
                if (converti)
                    final = retour;
            }
            return final;
        }

        public void ReadSection(string section, ref string[] tabChaine)
        {
            var lstChaine = ReadSection(section);
            tabChaine = lstChaine.ToArray();
        }

        public List<string> ReadSection(string section)
        {
            // Starts from the filtered lines of ReadSectionValues and keeps the text before the
            // first '=', untrimmed: "a = 1" gives "a ". A line without '=' is returned whole.
            List<string> lstChaine = new List<string>(ReadSectionValues(section));

            for (int i = 0; i < lstChaine.Count; i++)
            {
                int position = lstChaine[i].IndexOf("=");
                if (position != -1)
                    lstChaine[i] = lstChaine[i].Substring(0, position);
            }

            return lstChaine;
        }


        public List<string> ReadLstSectionContient(string clauseFiltre)
        {
            // Unlike section lookup, this filter is case-sensitive, so "main" does not find
            // [Main].
            List<string> lstSection = DicIni.Where(x => x.Key.Contains(clauseFiltre)).Select(x => x.Key).ToList();

            return lstSection;
        }

        public List<string> ReadLstSectionAvecDebut(string clauseFiltre)
        {
            // Case-sensitive prefix match that returns the full section names.
            List<string> lstSection = DicIni.Where(x => x.Key.StartsWith(clauseFiltre)).Select(x => x.Key).ToList();

            return lstSection;
        }

        public List<string> ReadLstNomSectionAvecDebut(string clauseFiltre)
        {
            // The string TrimStart extension removes the filter repeatedly: with "Cfg", the name
            // "CfgCfgUser" gives "User".
            List<string> lstSection = DicIni.Where(x => x.Key.StartsWith(clauseFiltre))
                                            .Select(x => x.Key.TrimStart(clauseFiltre))
                                            .ToList();

            return lstSection;
        }

        public List<string> ReadLstSectionAvecFin(string clauseFiltre)
        {
            // Case-sensitive suffix match that returns the full section names.
            List<string> lstSection = DicIni.Where(x => x.Key.EndsWith(clauseFiltre)).Select(x => x.Key).ToList();

            return lstSection;
        }

        public List<string> ReadLstNomSectionAvecFin(string clauseFiltre)
        {
            // The suffix is removed repeatedly: "UserOldOld" with "Old" gives "User".
            List<string> lstSection = DicIni.Where(x => x.Key.EndsWith(clauseFiltre))
                                            .Select(x => x.Key.TrimEnd(clauseFiltre))
                                            .ToList();

            return lstSection;
        }

        public void ReadSectionValues(string section, ref string[] tabChaine)
        {
            List<string> lstChaine = ReadSectionValues(section);
            tabChaine = lstChaine.ToArray();
        }

        public List<string> ReadSectionValues(string section)
        {
            // Filters a copy, so the stored section is never changed; a missing section gives an
            // empty list.
            bool autorisationDesuppression = false;
            List<string> lstChaine = new List<string>();
            if (DicIni.ContainsKey(section))
                lstChaine = new List<string>(DicIni[section]);

            // Walks backwards so RemoveAt does not shift lines still to be checked. A comment is
            // any line whose first non-space character is ';'.
            for (int i = lstChaine.Count - 1; i >= 0; --i)
            {
                autorisationDesuppression = false;
                if (_IsEnleverCommentaire && lstChaine[i].Trim().StartsWith(";"))
                    autorisationDesuppression = true;

                if (_IsEnleverLigneVide && string.IsNullOrEmpty(lstChaine[i].Trim()))
                    autorisationDesuppression = true;

                if (autorisationDesuppression)
                    lstChaine.RemoveAt(i);
            }

            return lstChaine;
        }

        public void ReadSectionOnlyValues(string section, ref string[] tabChaine)
        {
            List<string> lstChaine = ReadSectionOnlyValues(section);
            tabChaine = lstChaine.ToArray();
        }

        public void ReadSectionOnlyValues(string section, ref List<string> lstChaine)
        {
            lstChaine = ReadSectionOnlyValues(section);
        }

        public List<string> ReadSectionOnlyValues(string section)
        {
            // Keeps the value after the first '=', trimmed and unquoted as in ReadString: a="x"
            // gives x. A line without '=' is returned as is.
            List<string> lstChaine = new List<string>(ReadSectionValues(section));

            for (int i = 0; i < lstChaine.Count; i++)
            {
                int position = lstChaine[i].IndexOf("=");
                if (position != -1)
                    lstChaine[i] = lstChaine[i].Substring(position + 1).Trim().Trim(new char[] { '"' });
            }

            return lstChaine;
        }

        // writers 
        public void WriteString(string section, string identifiant, string valeur)
        {
            // Quotes are added before the key search, so the stored line reads key="value".
            if (_IsForcerGuillemet)
            {
                string guillemet = "\"";
                valeur = guillemet + valeur + guillemet;
            }

            List<string> lstSection;

            if (SectionExists(section))
            {
                lstSection = DicIni[section];
                bool trouve = false;

                // Unlike ReadString, this does not stop at the first match: every line for the key
                // is rewritten with the caller's spelling of the key. The same prefix test
                // applies, so a line written as "key = v" is not matched and a new line is
                // appended.
                for (int i = 0; i < lstSection.Count; i++)
                {
                    if (lstSection[i].Trim().ToUpper().StartsWith(string.Format("{0}=", identifiant.ToUpper())))
                    {
                        lstSection[i] = string.Format("{0}={1}", identifiant, valeur);
                        trouve = true;
                    }
                }

                if (!trouve)
                    lstSection.Add(string.Format("{0}={1}", identifiant, valeur));

                DicIni[section] = lstSection;

            }
            else
            {
                lstSection = new List<string>();
                lstSection.Add(string.Format("{0}={1}", identifiant, valeur));
                // A new section gets a fresh list holding only this line.
                DicIni.Add(section, lstSection);
            }
        }

        public void WriteInteger(string section, string identifiant, long valeur)
        {
            // Quoting is switched off for the call and then restored, so numbers are stored bare
            // and still match ReadInteger's pattern.
            bool ancienneForceGuillemet = _IsForcerGuillemet;
            _IsForcerGuillemet = false;
            WriteString(section, identifiant, valeur.ToString());
            _IsForcerGuillemet = ancienneForceGuillemet;
        }

        public void WriteBool(string section, string identifiant, bool valeur)
        {
            // true is stored as 1 and false as 0, the two values ReadBool tells apart.
            long resultat = Convert.ToInt64(valeur);
            WriteInteger(section, identifiant, resultat);
        }

        public bool EraseSection(string section)
        {
            // Returns false and changes nothing when the section is absent.
            bool final = false;
            if (SectionExists(section))
            {
                DicIni.Remove(section);
                final = true;
            }

            return final;
        }

        public void WriteSection(string section, List<string> lstChaine)
        {
            // Stores the caller's list object itself, so later changes to that list show up in the
            // section.
            if (SectionExists(section))
            {
                DicIni[section] = lstChaine;
            }
            else
            {
                DicIni.Add(section, lstChaine);
            }
        }

        public void WriteSectionValues(string section, List<string> lstChaine)
        {
            List<string> lstSection = new List<string>();
            // Numbers the lines by position: ["a","b"] is stored as "0=a" and "1=b".
            for (int i = 0; i < lstChaine.Count; i++)
            {
                lstSection.Add(string.Format("{0}={1}", i.ToString(), lstChaine[i]));
            }

            WriteSection(section, lstSection);
        }

        public void WriteSectionOnlyValues(string section, List<string> lstChaine)
        {
            // Copies the values into a new list, so, unlike a direct WriteSection, the caller's
            // list stays separate.
            List<string> lstSection = new List<string>();
            for (int i = 0; i < lstChaine.Count; i++)
            {
                lstSection.Add(string.Format("{0}", lstChaine[i]));
            }

            WriteSection(section, lstSection);
        }

        public bool SectionExists(string section)
        {
            bool final = false;
            if (DicIni.ContainsKey(section))
                final = true;

            return final;
        }

        /// <summary>
        /// Sauvegarde le dictionnaire vers le fichier INI
        /// </summary>
        /// <param name="nomCompletFichierINI">le chemin complet du fichier INI a sauvegarder</param>
        /// <returns>true si la sauvegarde s'est bien passée</returns>
        public bool SaveToFile(string nomCompletFichierINI)
        {
            // Any exception is printed to the console and turns into false.
            bool final = false;

            try
            {
                // récupère les valeurs du dico vers notre list
                _LstIni = GetFromDictionary();

                if (File.Exists(nomCompletFichierINI))
                {
                    FileAttributes attributs = File.GetAttributes(nomCompletFichierINI);
                    if ((attributs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        // Clearing ReadOnly first lets the delete below succeed.
                        File.SetAttributes(nomCompletFichierINI, FileAttributes.Normal);
                    }

                    File.Delete(nomCompletFichierINI);
                }

                // Créer l'arborescence en cas de besoin
                string repertoire = Path.GetDirectoryName(Path.GetFullPath(nomCompletFichierINI));
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(repertoire);

                // Créer le fichier INI
                FileStream fsEcriture = new FileStream(nomCompletFichierINI, FileMode.Create);
                // A StreamWriter given Encoding.UTF8 writes a byte order mark at the start of the
                // file.
                StreamWriter sw = new StreamWriter(fsEcriture, Encoding.UTF8);

                for (int i = 0; i < _LstIni.Count; i++)
                {
                    sw.WriteLine(_LstIni[i]);
                }
                sw.Close();
                sw = null;

                final = true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Erreur ClaINI.SaveToFile : {0}", e.Message.ToString());
                final = false;
            }

            return final;
        }

        /// <summary>
        /// Charge un fichier INI dans le dictionaire
        /// </summary>
        /// <param name="nomCompletFichierINI">le chemin complet du fichier INI a charger</param>
        /// <returns>true si le chargement s'est bien passé</returns>
        public bool LoadFromFile(string nomCompletFichierINI)
        {
            // A missing file returns false and leaves the dictionary as it was; otherwise the
            // previous contents are fully replaced. Exceptions are printed to the console and turn
            // into false.
            bool final = false;

            try
            {
                if (File.Exists(nomCompletFichierINI))
                {

                    FileStream fileStream = new FileStream(nomCompletFichierINI, FileMode.Open, FileAccess.Read, FileShare.Read);
                    StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8);

                    _LstIni.Clear();
                    // Peek returns -1 at end of stream, so every line, blank ones included, is
                    // kept in order.
                    while (streamReader.Peek() >= 0)
                    {
                        _LstIni.Add(streamReader.ReadLine());
                    }
                    streamReader.Close();
                    streamReader = null;
                    SetToDictionary(_LstIni);

                    final = true;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Erreur ClaINI.LoadFromFile : {0}", e.Message.ToString());
                final = false;
            }

            return final;
        }

        /// <summary>
        /// Sauvegarde la liste dans le dictionnaire
        /// </summary>
        /// <param name="lstINI">la liste à sauvegarder</param>
        public void SetToDictionary(List<string> lstINI)
        {
            // Example: ["[A]","x=1","","[B]","y=2"] gives A = ["x=1"], with its trailing blank
            // dropped, and B = ["y=2"]. Lines before the first header belong to no section and are
            // dropped.
            DicIni.Clear();

            // A header is any line that, without its outer spaces, starts with '[' and ends with
            // ']'; the name is the text between the brackets, with inner spaces kept.
            _LstSection = lstINI.Where(x => ( x.TrimStart().StartsWith("[") && (x.TrimEnd().EndsWith("]")) ))
                                    .Select(x => x.Trim().Substring(1, x.Trim().Length - 2)).ToList();

            List<string> stringList;
            string sectionName;
            int idxIni;
            int idxDebutSection;
            int idxProchaineSection;
            int idxFinSection = -1;
            int taille ;
            string nomSection;
            string nomSectionProchaine;

            for (int i = 0; i < _LstSection.Count; ++i)
            {
                // Because the dictionary ignores case, [a] and a later [A] also merge into the
                // first one.
                sectionName = _LstSection[i];
                nomSection = string.Format("[{0}]", sectionName);
                stringList = new List<string>();
                // l'entête est cherchée, sans ses espaces, après la section précédente
                idxIni = lstINI.FindIndex(idxFinSection + 1, x => x.Trim() == nomSection);

                // on cherche le prochain nom de section
                idxProchaineSection = -1;
                // Each header is searched for from the end of the previous section, so a repeated
                // name finds its own later occurrence. The next header marks the end of the
                // current section, and the file end marks the end of the last one.
                if (i < _LstSection.Count - 1)
                {
                    nomSectionProchaine = string.Format("[{0}]", _LstSection[i + 1]);
                    idxProchaineSection = lstINI.FindIndex(idxIni + 1, x => x.Trim() == nomSectionProchaine);

                }

                // si on le trouve
                if (idxIni > -1)
                {
                    idxDebutSection = idxIni + 1;
                    if (idxProchaineSection == -1)
                        idxFinSection = lstINI.Count - 1;
                    else
                        idxFinSection = idxProchaineSection - 1;

                    taille = idxFinSection - idxDebutSection + 1;



                    stringList = lstINI.GetRange(idxDebutSection, taille);
                }

                // on enleve les lignes vides en fin de section
                while ((stringList.Count > 0) && (string.IsNullOrEmpty(stringList[stringList.Count - 1])))
                {
                    // Only lines that are truly empty are removed here; a line of spaces stays.
                    stringList.RemoveAt(stringList.Count - 1);
                }

                // une section en double est ajoutée à la première
                if (DicIni.ContainsKey(sectionName))
                    DicIni[sectionName].AddRange(stringList);
                else
                    DicIni.Add(sectionName, stringList);
            }
        }

        public List<string> GetFromDictionary()
        {
            // Each section becomes its header, its lines and one blank separator, in the
            // dictionary's enumeration order. Blank lines at the very end are removed, including
            // any that the last section itself ends with.
            List<string> lstINI = new List<string>();

            foreach (var sectionIni in DicIni)
            {
                lstINI.Add(string.Format("[{0}]", sectionIni.Key));
                lstINI.AddRange(sectionIni.Value);
                lstINI.Add("");
            }

            while ((lstINI.Count > 0) && (string.IsNullOrEmpty(lstINI[lstINI.Count - 1])))
            {
                lstINI.RemoveAt(lstINI.Count - 1);
            }

            return lstINI;
        }

        public bool RenommerSection(string ancienNom, string nouveauNom)
        {
            bool final = false;

            // Returns false when the old section is absent. If a different section already has the
            // new name, it is erased and replaced. A rename that differs only in case, such as
            // "abc" to "ABC", skips the erase and only changes the stored key's spelling.
            if (SectionExists(ancienNom))
            {
                if (SectionExists(nouveauNom) && !DicIni.Comparer.Equals(ancienNom, nouveauNom))
                {
                    EraseSection(nouveauNom);
                }

                List<string> lstSection;

                if (DicIni.TryGetValue(ancienNom, out lstSection))
                {
                    DicIni.Remove(ancienNom);
                    DicIni[nouveauNom] = lstSection;
                    final = true;
                }
            }

            return final;
        }
        
        public void RemplacerDansNomSection(string chaineARemplacer, string chaineRemplacement)
        {
            // Builds a new dictionary. Names are rewritten with a case-sensitive String.Replace,
            // and names that are then equal ignoring case are merged, with their lines joined in
            // enumeration order: with "Old" to "New", sections Old_A and New_A become one New_A.
            // The search text must not be empty, since String.Replace throws on it.
            DicIni = DicIni
                .Select(x => new KeyValuePair<string, List<string>>(x.Key.Replace(chaineARemplacer, chaineRemplacement),
                                                                    x.Value))
                .GroupBy(x => x.Key, DicIni.Comparer)
                .ToDictionary(x => x.Key, x => x.SelectMany(y => y.Value).ToList(), DicIni.Comparer);

        }

        public List<string> GetListeSection()
        {
            // Returns a copy of the names, so adding or removing sections later does not change
            // it.
            List<string> lstSection =  DicIni.Keys.ToList();

            return lstSection;
        }



    }
}
