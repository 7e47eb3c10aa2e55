// Remplaçant (stand-in) de l'attribut [DllExport] des paquets DllExport, qu'aucun registre ne sert ici.
// Il ne fait que laisser compiler DLLMatomoC : l'export natif des fonctions C est une étape
// post-compilation propre à Windows, qui n'est pas faite ici.
namespace System.Runtime.InteropServices
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class DllExportAttribute : Attribute
    {
        public DllExportAttribute(string nomExport, CallingConvention conventionAppel)
        {
        }
    }
}
