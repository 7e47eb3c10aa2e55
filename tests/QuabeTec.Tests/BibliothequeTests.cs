/*
 * Drives the tracking library through its DLLMatomo_* and DLLMatomoC_* entry points. Each test
 * checks the library's in-memory session, its return codes and the files it writes to a per-test
 * queue folder. Each test instance gets a new folder from NouveauDossier, which also resets the
 * settings the tests change. Session contents are read back by deserializing the bulk JSON into
 * MatomoBulkRequest and taking its request strings, so assertions work on the query string of each
 * request. Success returns 0 and refusal or failure returns -1, except one getter that returns 1.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using QuabeTec;
using Xunit;

// JSONMatomo.Instance est partagé : les tests ne tournent pas en parallèle.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuabeTec.Tests
{
    /// <summary>
    /// Site, session, fichiers et réglages de la bibliothèque par les points d'entrée DLLMatomo_* et
    /// DLLMatomoC_*, comme l'hôte les appelle.
    /// Chaque test part d'un dossier de file d'attente neuf et des réglages par défaut.
    /// </summary>
    public class BibliothequeTests
    {
        /// <summary>
        /// Queue folder of the current test; xUnit builds a new instance for each test, so each
        /// test gets its own.
        /// </summary>
        private readonly string _Dossier;

        public BibliothequeTests()
        {
            _Dossier = NouveauDossier();
        }

        /// <summary>
        /// Dossier de file d'attente neuf, réglages par défaut et session vide.
        /// </summary>
        public static string NouveauDossier()
        {
            // A GUID in N form keeps each folder distinct under the shared temp subfolder.
            string dossier = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SoMatomoTests", Guid.NewGuid().ToString("N"))).FullName;
            // Setting the folder must succeed before the other settings are applied, so an
            // unusable temp path stops the test here.
            Assert.Equal(0, DLLMatomo.DLLMatomo_SetDossierJSONMatomo(dossier));
            DLLMatomo.DLLMatomo_SetFichierJSONMatomo("SoMatomo.json");
            DLLMatomo.DLLMatomo_SetJSONExtension(".json");
            DLLMatomo.DLLMatomo_SetIsZippedJSON(false);
            DLLMatomo.DLLMatomo_SetIsEncryptedJSON(false);
            DLLMatomo.DLLMatomo_SetIsSuppressionTempPrecedent(true);
            // Default site id; requests then start with idsite=1, as the site test shows with 42.
            DLLMatomo.DLLMatomo_SetConfig("1");
            // The executable folder is the folder holding the library assembly.
            DLLMatomo.DLLMatomo_SetDossierExecutable(Path.GetDirectoryName(typeof(JSONMatomo).Assembly.Location));
            // Emptied last so no request from an earlier test remains in the shared session.
            DLLMatomo.DLLMatomo_ClearJSON();
            return dossier;
        }

        /// <summary>
        /// Parses a bulk JSON string into its list of request query strings; malformed JSON throws
        /// from ReadObject and fails the test.
        /// </summary>
        public static string[] Requetes(string chaineJSON)
        {
            var serialiseur = new DataContractJsonSerializer(typeof(MatomoBulkRequest));
            return ((MatomoBulkRequest)serialiseur.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(chaineJSON)))).requests.ToArray();
        }

        private static string[] RequetesCourantes()
        {
            string chaineJSON;
            // The getter must return 0; the out string is the whole current session as bulk JSON.
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_GetJSONCourant(out chaineJSON));
            return Requetes(chaineJSON);
        }

        private string[] FichiersTemp()
        {
            // Matches temp exports named SoMatomo_ followed by any suffix; the fixed export
            // SoMatomo.json has no underscore, so it is not counted.
            return Directory.GetFiles(_Dossier, "SoMatomo_*.json");
        }

        [Fact]
        public void Site_EstLuCommeEcrit_EtUnSiteVideEstRefuse()
        {
            string idSite;
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_SetConfig("42"));
            Assert.Equal(0, DLLMatomo.DLLMatomo_GetConfig(out idSite));
            Assert.Equal("42", idSite);

            // An empty or null site id returns -1 and leaves the stored id at 42.
            Assert.Equal(-1, DLLMatomo.DLLMatomo_SetConfig(""));
            Assert.Equal(-1, DLLMatomoC.DLLMatomoC_SetConfig(null));
            DLLMatomoC.DLLMatomoC_GetConfig(out idSite);
            Assert.Equal("42", idSite);

            DLLMatomo.DLLMatomo_AddRequestJSONSetTitreEntier("Accueil");
            // The new id reaches the queued request, which starts ?idsite=42&rec=1&.
            Assert.StartsWith("?idsite=42&rec=1&", RequetesCourantes().Single());
        }

        [Fact]
        public void Session_ChaqueAppelAjouteSaRequete_EtLaFinEcritLaFileEtVideLaSession()
        {
            // The full start takes two extra values that land in dimension10 and dimension11; the
            // short start below leaves both empty.
            Assert.Equal(0, DLLMatomo.DLLMatomo_AddRequestJSONStartComplet("APP", "CLE", "1.2", "fr", "7", "T9", "GPS"));
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_AddRequestJSONStart("APP", "CLE", "1.2", "fr", "7"));
            Assert.Equal(0, DLLMatomo.DLLMatomo_AddRequestJSONSetTitreEntier("Accueil"));
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_AddRequestJSONSetTitreDetail("Module", "Calcul & bilan"));
            Assert.Equal(0, DLLMatomo.DLLMatomo_AddRequestJSONCommandeSimple("Fichier", "Ouvrir"));
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_AddRequestJSONCommande("Fichier", "Exporter", "PDF", 3));

            string[] requetes = RequetesCourantes();
            Assert.Equal(6, requetes.Length);
            // The first start opens a visit with new_visit=1, while the title request carries
            // new_visit=0.
            Assert.Contains("&new_visit=1&", requetes[0]);
            Assert.Contains("&dimension10=T9&dimension11=GPS&url=Session%3A%2F%2Fstart%2F", requetes[0]);
            Assert.Contains("&dimension10=&dimension11=&", requetes[1]);
            Assert.Contains("&new_visit=0&", requetes[2]);
            Assert.Contains("&url=Accueil&", requetes[2]);
            Assert.Contains("&url=Module%3A%2F%2FCalcul%20%26%20bilan&", requetes[3]);
            // The simple command has no name or value, so e_n is empty, e_v defaults to 0 and the
            // url stays empty.
            Assert.EndsWith("&url=&e_c=Fichier&e_a=Ouvrir&e_n=&e_v=0", requetes[4]);
            Assert.EndsWith("&e_c=Fichier&e_a=Exporter&e_n=PDF&e_v=3", requetes[5]);

            // Ending without sending writes the session and an end request into one temp file and
            // empties the session.
            Assert.Equal(0, DLLMatomo.DLLMatomo_AddRequestJSONEndSansEnvoiJSON());
            Assert.Empty(RequetesCourantes());
            string[] fichiers = FichiersTemp();
            Assert.Single(fichiers);
            string[] requetesFichier = Requetes(File.ReadAllText(fichiers[0]));
            Assert.Equal(7, requetesFichier.Length);
            Assert.Contains("&url=Session%3A%2F%2Fend%2F", requetesFichier[6]);
            Assert.EndsWith("&e_c=&e_a=&e_n=&e_v=", requetesFichier[6]);

            // ClearJSON also empties a session that holds a request.
            DLLMatomo.DLLMatomo_AddRequestJSONSetTitreEntier("Accueil");
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_ClearJSON());
            Assert.Empty(RequetesCourantes());
        }

        [Fact]
        public void Fichiers_ExportDumpEtRelecture()
        {
            DLLMatomo.DLLMatomo_AddRequestJSONSetTitreEntier("Accueil");
            string chaineJSON, nomFichier, dernierJSON;
            // Captured before exporting so that each written or reread copy can be compared with
            // it.
            DLLMatomo.DLLMatomo_GetJSONCourant(out chaineJSON);

            // ExportJSON writes to the queue folder under the file name setting, so the last sent
            // file is the folder plus SoMatomo.json.
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_ExportJSON());
            Assert.Equal(0, DLLMatomo.DLLMatomo_GetDernierFichierJSONEnvoye(out nomFichier));
            Assert.Equal(Path.Combine(_Dossier, "SoMatomo.json"), nomFichier);
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_GetDernierJSONEnvoye(out dernierJSON));
            Assert.Equal(chaineJSON, dernierJSON);
            // With zip and encryption off, the file holds the JSON string unchanged.
            Assert.Equal(chaineJSON, File.ReadAllText(nomFichier));

            // The subfolder does not exist yet; the export must create it for the call to return
            // 0.
            string autreFichier = Path.Combine(_Dossier, "sous", "autre.json");
            Assert.Equal(0, DLLMatomo.DLLMatomo_ExportJSONFichier(autreFichier));
            string relu;
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_GetJSONFromFichier(autreFichier, out relu));
            Assert.Equal(chaineJSON, relu);

            // DumpJSON writes an indented copy with the .dump extension; the newline check shows
            // it differs from the one-line JSON.
            Assert.Equal(0, DLLMatomo.DLLMatomo_DumpJSON());
            string dump = File.ReadAllText(Path.Combine(_Dossier, "SoMatomo.dump"));
            Assert.Equal(TelletiaJSON.FormatJson(chaineJSON), dump);
            Assert.Contains(Environment.NewLine, dump);

            // Reading a missing file returns -1 and puts an error message in the out string
            // instead of JSON.
            Assert.Equal(-1, DLLMatomo.DLLMatomo_GetJSONFromFichier(Path.Combine(_Dossier, "absent.json"), out relu));
            Assert.StartsWith("Erreur dans l'obtention du JSON ", relu);
        }

        [Fact]
        public void Reglages_DossierFichierEtExtensionSontOuExportJSONEcrit()
        {
            // A subfolder not created here; setting it still returns 0.
            string dossier = Path.Combine(_Dossier, "autre");
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_SetDossierJSONMatomo(dossier));
            Assert.Equal(0, DLLMatomo.DLLMatomo_SetFichierJSONMatomo("Session.trk"));
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_SetJSONExtension(".trk"));
            Assert.Equal(0, DLLMatomo.DLLMatomo_SetIsTraceInfo(true));
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_SetIsSuppressionTempPrecedent(false));
            Assert.Equal(0, DLLMatomo.DLLMatomo_SetDossierExecutable(_Dossier));

            string valeur;
            bool isValeur;
            Assert.Equal(0, DLLMatomo.DLLMatomo_GetDossierFichierJSONMatomo(out valeur));
            Assert.Equal(Path.Combine(dossier, "Session.trk"), valeur);
            Assert.Equal(0, DLLMatomo.DLLMatomo_ExportJSON());
            // The DLLMatomo_ getter returned 0 before the export, and the DLLMatomoC_ one returns
            // 1 once the file exists at that path.
            Assert.Equal(1, DLLMatomoC.DLLMatomoC_GetDossierFichierJSONMatomo(out valeur));
            Assert.True(File.Exists(Path.Combine(dossier, "Session.trk")));
            // Temp exports take the file name setting as a prefix: Session.trk gives Session_ plus
            // a suffix and .trk in the new folder.
            Assert.Equal(0, DLLMatomo.DLLMatomo_ExportJSONTemp());
            Assert.Single(Directory.GetFiles(dossier, "Session_*.trk"));

            Assert.Equal(0, DLLMatomoC.DLLMatomoC_GetJSONExtension(out valeur));
            Assert.Equal(".trk", valeur);
            Assert.Equal(0, DLLMatomo.DLLMatomo_GetDossierJSONMatomo(out valeur));
            Assert.Equal(dossier, valeur);
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_GetDossierExecutable(out valeur));
            Assert.Equal(_Dossier, valeur);
            DLLMatomo.DLLMatomo_GetIsTraceInfo(out isValeur);
            Assert.True(isValeur);
            DLLMatomoC.DLLMatomoC_GetIsSuppressionTempPrecedent(out isValeur);
            Assert.False(isValeur);
            // NouveauDossier does not reset trace info, so it is turned off again for later tests.
            DLLMatomo.DLLMatomo_SetIsTraceInfo(false);
        }

        [Fact]
        public void Fichiers_ZippeEtChiffre_SeRelisentEnClair()
        {
            DLLMatomo.DLLMatomo_AddRequestJSONSetTitreEntier("Accueil");
            string chaineJSON, relu;
            bool isValeur;
            DLLMatomo.DLLMatomo_GetJSONCourant(out chaineJSON);
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_SetIsZippedJSON(true));
            Assert.Equal(0, DLLMatomo.DLLMatomo_SetIsEncryptedJSON(true));
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_GetIsZippedJSON(out isValeur));
            Assert.True(isValeur);
            DLLMatomo.DLLMatomo_GetIsEncryptedJSON(out isValeur);
            Assert.True(isValeur);

            Assert.Equal(0, DLLMatomo.DLLMatomo_ExportJSON());
            string fichier = Path.Combine(_Dossier, "SoMatomo.json");
            string contenu = File.ReadAllText(fichier);
            // The file no longer holds the word requests, so its content is not plain JSON.
            Assert.DoesNotContain("requests", contenu);
            Assert.Equal(0, DLLMatomo.DLLMatomo_GetJSONFromFichier(fichier, out relu));
            Assert.Equal(chaineJSON, relu);
            // Undoing the layers by hand, decrypting first and then unzipping, gives back the
            // session JSON: the file is the zipped JSON encrypted with the library password.
            Assert.Equal(chaineJSON, TelletiaZip.GetStringFromZipString(TelletiaCrypto.Decrypte(contenu, JSONMatomo.MOT_DE_PASSE_JSON)));
        }

        [Fact]
        public void ExportJSONTemp_SupprimeLePrecedentDeLaSessionSeulementAvecSuppression()
        {
            // A temp file from an earlier session; after ClearJSON the next exports belong to a
            // new session, so suppression must leave this file alone.
            DLLMatomo.DLLMatomo_AddRequestJSONSetTitreEntier("Ancienne");
            DLLMatomo.DLLMatomo_ExportJSONTemp();
            DLLMatomo.DLLMatomo_ClearJSON();
            string fichierAncienneSession = FichiersTemp().Single();

            DLLMatomo.DLLMatomo_AddRequestJSONSetTitreEntier("Un");
            Assert.Equal(0, DLLMatomo.DLLMatomo_ExportJSONTemp());
            DLLMatomo.DLLMatomo_AddRequestJSONSetTitreEntier("Deux");
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_ExportJSONTemp());
            string[] fichiers = FichiersTemp();
            // The second export replaced the first of this session. Two files remain: the old
            // session's, and one holding both Un and Deux, because the session was not cleared
            // between exports.
            Assert.Equal(2, fichiers.Length);
            Assert.Contains(fichierAncienneSession, fichiers);
            string nouveau = fichiers.Single(f => f != fichierAncienneSession);
            Assert.Equal(2, Requetes(File.ReadAllText(nouveau)).Length);

            // With suppression off, the new export adds a third file instead of replacing one.
            DLLMatomo.DLLMatomo_SetIsSuppressionTempPrecedent(false);
            DLLMatomo.DLLMatomo_AddRequestJSONSetTitreEntier("Trois");
            Assert.Equal(0, DLLMatomo.DLLMatomo_ExportJSONTemp());
            Assert.Equal(3, FichiersTemp().Length);
        }

        [Fact]
        public void ExportAllJSONTemp_FusionneLesTempDansLExportPuisLesSupprime()
        {
            // A fixed export holding one request, then a new session.
            DLLMatomo.DLLMatomo_AddRequestJSONSetTitreEntier("Export");
            DLLMatomo.DLLMatomo_ExportJSON();
            DLLMatomo.DLLMatomo_ClearJSON();
            DLLMatomo.DLLMatomo_AddRequestJSONSetTitreEntier("Un");
            // Each ending writes a temp file with the title and the end request, 2 requests per
            // file.
            DLLMatomo.DLLMatomo_AddRequestJSONEndSansEnvoiJSON();
            DLLMatomo.DLLMatomo_AddRequestJSONSetTitreEntier("Deux");
            DLLMatomo.DLLMatomo_AddRequestJSONEndSansEnvoiJSON();
            Assert.Equal(2, FichiersTemp().Length);

            // The temp requests are appended to the fixed export and the temp files are deleted: 1
            // + 2 + 2 = 5 requests, with the original one still first.
            Assert.Equal(0, DLLMatomoC.DLLMatomoC_ExportAllJSONTemp());
            Assert.Empty(FichiersTemp());
            string[] requetes = Requetes(File.ReadAllText(Path.Combine(_Dossier, "SoMatomo.json")));
            Assert.Equal(5, requetes.Length);
            Assert.Contains("&url=Export&", requetes[0]);
            Assert.Equal(1, requetes.Count(r => r.Contains("&url=Un&")));
            Assert.Equal(1, requetes.Count(r => r.Contains("&url=Deux&")));
        }
    }
}
