/*
 * Runs the INI, zip and JSON helpers on hand-written files. The library's TelletiaZip and the
 * service's copy, ZipService, are put through the same zip scenario. Each test instance gets a new
 * queue folder from BibliothequeTests.NouveauDossier and makes it the process's current folder, so
 * names without a folder resolve there. Dispose restores the previous current folder. Because the
 * current folder is process-wide, the assembly-wide ban on parallel tests keeps other tests from
 * seeing the change.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;
using INIService = SvcSoMatomo.TelletiaINI;
using ZipService = SvcSoMatomo.TelletiaZip;

namespace QuabeTec.Tests
{
    /// <summary>
    /// Les outils INI, zip et JSON des deux parties, sur des fichiers écrits à la main. Le dossier
    /// courant est un dossier neuf, pour les noms de fichier sans dossier.
    /// </summary>
    public class OutilsTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor, so the folder exists and the old current
        /// folder is saved before it is replaced.
        /// </summary>
        private readonly string _Dossier = BibliothequeTests.NouveauDossier();
        private readonly string _DossierCourant = Environment.CurrentDirectory;

        public OutilsTests()
        {
            Environment.CurrentDirectory = _Dossier;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _DossierCourant;
        }

        [Fact]
        public void INI_EntetesAvecEspacesEtSectionsEnDouble_SeChargentEtSeSauventSansPerte()
        {
            // The file mixes a header padded with spaces, a comment, a blank line and a second
            // header that differs only in case.
            File.WriteAllLines("Svc.ini", new[] { " [Matomo] ", "; commentaire", "URL=http://a", "", "[Statistiques]", "NbErreurs=2", "[matomo]", "  IsTraceInfo=1" });
            INIService ini = new INIService();
            Assert.True(ini.LoadFromFile("Svc.ini"));
            Assert.Equal("http://a", ini.ReadString("Matomo", "URL", ""));
            Assert.Equal(2, ini.ReadInteger("Statistiques", "NbErreurs", 0));
            // Both Matomo headers give one section. Its values come back as raw lines with
            // indentation kept, and the comment and blank line are left out.
            Assert.Equal(new[] { "URL=http://a", "  IsTraceInfo=1" }, ini.ReadSectionValues("Matomo"));

            // Saving keeps the comment line, and reloading reads the written false back even
            // though the default passed is true.
            ini.WriteBool("Matomo", "IsTraceInfo", false);
            Assert.True(ini.SaveToFile("Svc.ini"));
            Assert.Contains("; commentaire", File.ReadAllLines("Svc.ini"));
            ini.LoadFromFile("Svc.ini");
            Assert.False(ini.ReadBool("Matomo", "IsTraceInfo", true));
        }

        [Fact]
        public void INI_RenommerEtRemplacerDansLesNoms_GardentLesSectionsSansCasse()
        {
            INIService ini = new INIService();
            ini.WriteString("Stats", "NbErreurs", "1");
            ini.WriteString("Matomo", "URL", "u");
            // Renaming changes only the case here; the list then holds STATS and no Stats.
            Assert.True(ini.RenommerSection("Stats", "STATS"));
            Assert.Equal(new[] { "Matomo", "STATS" }, ini.GetListeSection().OrderBy(s => s));

            // Removing Mato turns Matomo into mo, which reads back as MO, so lookups ignore case.
            ini.RemplacerDansNomSection("Mato", "");
            Assert.Equal("u", ini.ReadString("MO", "URL", ""));
            // Renaming STATS to mo gives the same name as the first section; both keys then read
            // back under mo in any case.
            ini.RemplacerDansNomSection("STATS", "mo");
            Assert.Equal("1", ini.ReadString("Mo", "NbErreurs", ""));
            Assert.Equal("u", ini.ReadString("mo", "URL", ""));
        }

        /// <summary>
        /// Une archive avec une entrée de dossier, un fichier dedans et un à la racine.
        /// </summary>
        private string NouvelleArchive()
        {
            // The directory entry sous/ holds no data, and each file's content is its own entry
            // name.
            string fichierZip = Path.Combine(_Dossier, "lot.zip");
            using (ZipArchive archive = new ZipArchive(File.Create(fichierZip), ZipArchiveMode.Create))
            {
                archive.CreateEntry("sous/");
                foreach (string nom in new[] { "sous/a.txt", "b.txt" })
                    using (StreamWriter sw = new StreamWriter(archive.CreateEntry(nom).Open()))
                        sw.Write(nom);
            }
            return fichierZip;
        }

        [Fact]
        public void Zip_Bibliotheque_ExtraitToutListeLesCheminsEtGardeLesEntreesAuxSauvegardes()
        {
            string fichierZip = NouvelleArchive(), destination = Path.Combine(_Dossier, "dest");
            Assert.True(TelletiaZip.UnzipToutFichier(fichierZip, destination));
            Assert.True(File.Exists(Path.Combine(destination, "b.txt")));
            Assert.All(TelletiaZip.GetListeFichiersDestinationZip(fichierZip, destination), f => Assert.True(File.Exists(f) || Directory.Exists(f)));
            string occupee = Path.Combine(_Dossier, "occupee");
            // A folder sitting where sous/a.txt must be written makes that entry fail.
            Directory.CreateDirectory(Path.Combine(occupee, "sous", "a.txt"));
            // Extraction reports false but still writes b.txt, so one failing entry does not stop
            // the others.
            Assert.False(TelletiaZip.UnzipToutFichier(fichierZip, occupee));
            Assert.True(File.Exists(Path.Combine(occupee, "b.txt")));
            // Single entry with an empty destination; the current folder is the test folder.
            Assert.True(TelletiaZip.UnzipUnFichier(fichierZip, "b.txt", ""));

            string nouveauZip = Path.Combine(_Dossier, "nouveau.zip");
            Assert.True(TelletiaZip.ZipFichierRemplace(Path.Combine(destination, "b.txt"), "b.txt", nouveauZip));
            // Each call rewrites info.json. After the second call, nouveau.zip.old holds the
            // archive as it was after the first, and b.txt is still in the rewritten archive.
            Assert.True(TelletiaZip.SetUpdateInfoToFichierJSONZip("v0", nouveauZip, "info.json", false, true));
            Assert.True(TelletiaZip.SetUpdateInfoToFichierJSONZip("v1", nouveauZip, "info.json", false, true));
            Assert.True(TelletiaZip.IsFileExistInZip(nouveauZip, "b.txt"));
            // The info is stored as JSON, so the string v1 reads back with its quotes.
            Assert.Equal("\"v1\"", TelletiaZip.GetTexteInfoFromFichierJSONZip(nouveauZip, "info.json"));
            Assert.Equal("\"v0\"", TelletiaZip.GetTexteInfoFromFichierJSONZip(nouveauZip + ".old", "info.json"));
        }

        [Fact]
        public void Zip_Service_ExtraitToutListeLesCheminsEtGardeLesEntreesAuxSauvegardes()
        {
            // Same scenario as above against the service's copy of the zip helper, so both must
            // give the same results.
            string fichierZip = NouvelleArchive(), destination = Path.Combine(_Dossier, "dest");
            Assert.True(ZipService.UnzipToutFichier(fichierZip, destination));
            Assert.True(File.Exists(Path.Combine(destination, "b.txt")));
            Assert.All(ZipService.GetListeFichiersDestinationZip(fichierZip, destination), f => Assert.True(File.Exists(f) || Directory.Exists(f)));
            string occupee = Path.Combine(_Dossier, "occupee");
            Directory.CreateDirectory(Path.Combine(occupee, "sous", "a.txt"));
            Assert.False(ZipService.UnzipToutFichier(fichierZip, occupee));
            Assert.True(File.Exists(Path.Combine(occupee, "b.txt")));
            Assert.True(ZipService.UnzipUnFichier(fichierZip, "b.txt", ""));

            string nouveauZip = Path.Combine(_Dossier, "nouveau.zip");
            Assert.True(ZipService.ZipFichierRemplace(Path.Combine(destination, "b.txt"), "b.txt", nouveauZip));
            Assert.True(ZipService.SetUpdateInfoToFichierJSONZip("v0", nouveauZip, "info.json", false, true));
            Assert.True(ZipService.SetUpdateInfoToFichierJSONZip("v1", nouveauZip, "info.json", false, true));
            Assert.True(ZipService.IsFileExistInZip(nouveauZip, "b.txt"));
            Assert.Equal("\"v1\"", ZipService.GetTexteInfoFromFichierJSONZip(nouveauZip, "info.json"));
            Assert.Equal("\"v0\"", ZipService.GetTexteInfoFromFichierJSONZip(nouveauZip + ".old", "info.json"));
        }

        [Fact]
        public void JSON_NomSansDossierEcrit_EtUnObjetNulGardeLeFichier()
        {
            // A name without a folder is written to the current folder, which is the test folder.
            Assert.True(TelletiaJSON.SetObjetToFichierJSON("ok", "objet.json"));
            Assert.Equal("\"ok\"", File.ReadAllText(Path.Combine(_Dossier, "objet.json")));
            // A null object returns false and leaves the file from the first write unchanged.
            Assert.False(TelletiaJSON.SetObjetToFichierJSON<string>(null, "objet.json"));
            Assert.Equal("\"ok\"", File.ReadAllText("objet.json"));
        }
    }
}
