// Exemple d'hôte : la part du programme de bureau qui appelle QuabeTec.dll, et rien de plus.
// Il enregistre une session par les points d'entrée DLLMatomo_*, la termine avec envoi, affiche
// chaque code retour puis le dernier JSON envoyé.
// Usage : HoteMatomo.exe <id du site>
using System;
using QuabeTec;

namespace HoteMatomo
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("SetConfig : " + DLLMatomo.DLLMatomo_SetConfig(args.Length > 0 ? args[0] : "1"));
            Console.WriteLine("AddRequestJSONStartComplet : " + DLLMatomo.DLLMatomo_AddRequestJSONStartComplet("HoteMatomo", "CLE-DEMO", "1.0", "fr", "1.0", "", ""));
            Console.WriteLine("AddRequestJSONSetTitreEntier : " + DLLMatomo.DLLMatomo_AddRequestJSONSetTitreEntier("Accueil"));
            Console.WriteLine("AddRequestJSONCommande : " + DLLMatomo.DLLMatomo_AddRequestJSONCommande("Fichier", "Ouvrir", "exemple.txt", 1));
            Console.WriteLine("AddRequestJSONEnd : " + DLLMatomo.DLLMatomo_AddRequestJSONEnd());
            string chaineJSON;
            Console.WriteLine("GetDernierJSONEnvoye : " + DLLMatomo.DLLMatomo_GetDernierJSONEnvoye(out chaineJSON));
            Console.WriteLine(chaineJSON);
        }
    }
}
