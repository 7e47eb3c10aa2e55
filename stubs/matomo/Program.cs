// Remplaçant (stand-in) du point de suivi (matomo.php) d'un serveur Matomo, pour les essais sur cette
// machine. Un HttpListener sur le préfixe donné reçoit les requêtes groupées {"requests":["?idsite=1&rec=1&…", …]}
// que POSTe le service ; une requête est suivie quand idsite est numérique et rec=1, sinon invalide.
// Chaque requête suivie est ajoutée comme une ligne au journal donné. Réponse 200
// {"status":"success","tracked":N,"invalid":M}, ou 400 pour un corps qui n'est pas ce JSON.
// Usage : matomo.exe http://localhost:8080/ journal.txt
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace MatomoStandIn
{
    [DataContract]
    public class BulkRequest
    {
        [DataMember]
        public List<string> requests { get; set; }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefixe = args[0], journal = args[1];
            HttpListener ecoute = new HttpListener();
            ecoute.Prefixes.Add(prefixe.EndsWith("/") ? prefixe : prefixe + "/");
            ecoute.Start();
            Console.WriteLine("Matomo (stand-in) : " + prefixe + " -> " + journal);
            while (true)
            {
                HttpListenerContext contexte = ecoute.GetContext();
                int code = 400;
                string reponse = "{\"status\":\"error\"}";
                BulkRequest bulk = null;
                try
                {
                    bulk = (BulkRequest)new DataContractJsonSerializer(typeof(BulkRequest)).ReadObject(contexte.Request.InputStream);
                }
                catch (SerializationException)
                {
                }
                if (bulk != null && bulk.requests != null)
                {
                    List<string> suivies = bulk.requests.Where(EstSuivie).ToList();
                    File.AppendAllLines(journal, suivies);
                    code = 200;
                    reponse = string.Format("{{\"status\":\"success\",\"tracked\":{0},\"invalid\":{1}}}", suivies.Count, bulk.requests.Count - suivies.Count);
                }
                Console.WriteLine(code + " " + reponse);
                byte[] octets = Encoding.UTF8.GetBytes(reponse);
                contexte.Response.StatusCode = code;
                contexte.Response.ContentType = "application/json";
                contexte.Response.OutputStream.Write(octets, 0, octets.Length);
                contexte.Response.Close();
            }
        }

        /// <summary>
        /// idsite numérique et rec=1, lus dans la chaîne de requête ("?" en tête facultatif).
        /// </summary>
        private static bool EstSuivie(string requete)
        {
            Dictionary<string, string> parametres = new Dictionary<string, string>();
            foreach (string paire in (requete ?? string.Empty).TrimStart('?').Split('&'))
            {
                int egal = paire.IndexOf('=');
                if (egal > 0) parametres[paire.Substring(0, egal)] = Uri.UnescapeDataString(paire.Substring(egal + 1));
            }
            string idSite, rec;
            return parametres.TryGetValue("idsite", out idSite) && idSite.Length > 0 && idSite.All(char.IsDigit)
                && parametres.TryGetValue("rec", out rec) && rec == "1";
        }
    }
}
