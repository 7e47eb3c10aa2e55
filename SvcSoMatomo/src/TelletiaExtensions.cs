/*
 * Helpers for three jobs: running an action on each item of a sequence, cutting a whole repeated
 * prefix or suffix off a string, and clearing or setting FileAttributes flags, either on a value
 * or on files on disk. The INI reader uses the two string trims to cut a filter text off section
 * names. The disk helpers read a file's attributes and write them back only when a flag must
 * change.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SvcSoMatomo
{
    public static class TelletiaExtensions
    {
        /// <summary>
        /// Runs the action on the elements in enumeration order; an exception from the action stops
        /// the remaining elements.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T element in source)
                action(element);
        }

        /// <summary>
        /// Removes the prefix as many times as it repeats: "abab-x" with "ab" gives "-x". An empty
        /// prefix returns the source as is, since StartsWith("") is always true and the loop would
        /// never end.
        /// </summary>
        public static string TrimStart(this string source, string chaineDebutAEnlever)
        {
            if (String.IsNullOrEmpty(chaineDebutAEnlever)) return source;

            // tant que la chaine commence par celle a enlever, on l'enleve
            string chaineFinale = source;
            while (chaineFinale.StartsWith(chaineDebutAEnlever))
            {
                chaineFinale = chaineFinale.Substring(chaineDebutAEnlever.Length);
            }
            return chaineFinale;
        }

        /// <summary>
        /// Works like TrimStart from the end: "x.ini.ini" with ".ini" gives "x"; the source must
        /// not be null.
        /// </summary>
        public static string TrimEnd(this string source, string chaineFinAEnlever)
        {
            if (String.IsNullOrEmpty(chaineFinAEnlever)) return source;

            // tant que la chaine se termine par celle a enlever, on l'enleve
            string chaineFinale = source;
            while (chaineFinale.EndsWith(chaineFinAEnlever))
            {
                chaineFinale = chaineFinale.Substring(0, chaineFinale.Length - chaineFinAEnlever.Length);
            }
            return chaineFinale;
        }

        /// <summary>
        /// Clears the flags with AND NOT: ReadOnly|Hidden minus Hidden leaves ReadOnly; flags that
        /// were not set stay unset.
        /// </summary>
        public static FileAttributes EnleverAttributs(this FileAttributes attributs, FileAttributes attributesAEnlever)
        {
            return attributs & ~attributesAEnlever;
        }

        /// <summary>
        /// Sets the flags with OR; it is a plain static method, not an extension call like
        /// EnleverAttributs.
        /// </summary>
        public static FileAttributes AjouterAttributs(FileAttributes attributs, FileAttributes attributesAAjouter)
        {
            return attributs | attributesAAjouter;
        }


        /// <summary>
        /// Clears ReadOnly on the files directly in this folder; subfolders are not visited.
        /// </summary>
        private static void DoEnleverAttributLectureSeule(DirectoryInfo DI)
        {
            string[] tabNomFichier = Directory.GetFiles(DI.FullName);

            foreach (var s in tabNomFichier)
            {
                FileInfo FI = new FileInfo(s);
                FileAttributes attributs = FI.Attributes;

                // si c'est en lecture seule
                if ((attributs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    FI.Attributes = FI.Attributes & ~FileAttributes.ReadOnly;
                }
            }
        }

        /// <summary>
        /// Sets ReadOnly on the files directly in this folder that lack it; subfolders are not
        /// visited.
        /// </summary>
        private static void DoAjouterAttributLectureSeule(DirectoryInfo DI)
        {
            string[] tabNomFichier = Directory.GetFiles(DI.FullName);

            foreach (var s in tabNomFichier)
            {

                FileInfo FI = new FileInfo(s);
                FileAttributes attributs = FI.Attributes;

                // si c'est pas en lecture seule
                if ((attributs & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
                {
                    FI.Attributes = FI.Attributes | FileAttributes.ReadOnly;
                }
            }
        }


        /// <summary>
        /// Returns true only if the file exists and had every requested flag: removing
        /// ReadOnly|Hidden from a file with only ReadOnly changes nothing and returns false.
        /// </summary>
        public static bool DoEnleverAttribut(string nomFichier, FileAttributes attributesAEnlever)
        {
            bool modifOk = false;

            if (File.Exists(nomFichier))
            {
                FileInfo FI = new FileInfo(nomFichier);
                FileAttributes attributs = FI.Attributes;

                // si c'est avec l'attribut
                if ((attributs & attributesAEnlever) == attributesAEnlever)
                {
                    FI.Attributes = FI.Attributes & ~attributesAEnlever;
                    modifOk = true;
                }
            }

            return modifOk;
        }

        /// <summary>
        /// Returns true if the file exists and lacked at least one requested flag; all of them are
        /// then set together.
        /// </summary>
        public static bool DoAjouterAttribut(string nomFichier, FileAttributes attributesAAjouter)
        {
            bool modifOk = false;

            if (File.Exists(nomFichier))
            {
                FileInfo FI = new FileInfo(nomFichier);
                FileAttributes attributs = FI.Attributes;

                // si c'est pas avec l'attribut 
                if ((attributs & attributesAAjouter) != attributesAAjouter)
                {
                    FI.Attributes = FI.Attributes | attributesAAjouter;
                    modifOk = true;
                }
            }

            return modifOk;
        }
    }
}
