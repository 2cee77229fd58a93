using System;
using System.IO;

namespace Alnolor.Componentes
{
    public static class Metodos
    {
        /// <summary>
        /// Junta pasta e arquivo com um único separador entre eles.
        /// </summary>
        public static string CompositeFullPath(this string pasta, string arquivo)
        {
            return IncluiBarra(pasta) + arquivo;
        }

        /// <summary>
        /// Devolve a pasta terminada pelo separador.
        /// </summary>
        public static string IncluiBarra(this string pasta)
        {
            if (string.IsNullOrEmpty(pasta) || pasta.EndsWith("\\") || pasta.EndsWith("/"))
                return pasta;
            return pasta + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Compara duas versões "a.b.c" parte a parte: maior que zero quando a primeira é mais nova.
        /// </summary>
        public static int ComparaVersoesApp(string versaoA, string versaoB)
        {
            string[] partesA = versaoA.Trim().Split('.');
            string[] partesB = versaoB.Trim().Split('.');
            for (int i = 0; i < Math.Max(partesA.Length, partesB.Length); i++)
            {
                int a = i < partesA.Length ? Convert.ToInt32(partesA[i]) : 0;
                int b = i < partesB.Length ? Convert.ToInt32(partesB[i]) : 0;
                if (a != b)
                    return a.CompareTo(b);
            }
            return 0;
        }

        /// <summary>
        /// O texto do valor; vazio para null.
        /// </summary>
        public static string NullAsString(this object valor)
        {
            return valor == null ? string.Empty : valor.ToString();
        }
    }
}
