using System;
using System.IO;
using System.IO.Compression;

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

        public static string NullAsString(this object valor)
        {
            return valor == null ? string.Empty : valor.ToString();
        }

        /// <summary>
        /// Um byte por caractere.
        /// </summary>
        public static byte[] ConvertStringToByteList(string texto)
        {
            byte[] bytes = new byte[texto.Length];
            for (int i = 0; i < texto.Length; i++)
                bytes[i] = (byte)texto[i];
            return bytes;
        }

        /// <summary>
        /// Compacta o arquivo em zip quando ele passa de tamanhoMinimoKB; apagaOrigem remove o original depois.
        /// </summary>
        public static void CompactaArquivo(string origem, string zip, bool apagaOrigem, int tamanhoMinimoKB)
        {
            if (!File.Exists(origem) || new FileInfo(origem).Length < tamanhoMinimoKB * 1024L)
                return;
            using (ZipArchive arquivo = ZipFile.Open(zip, ZipArchiveMode.Create))
                arquivo.CreateEntryFromFile(origem, Path.GetFileName(origem));
            if (apagaOrigem)
                File.Delete(origem);
        }

        /// <summary>
        /// Compara só a hora do dia (horas e minutos): menor, igual ou maior que zero.
        /// </summary>
        public static int ComparaHora(DateTime a, DateTime b)
        {
            return new TimeSpan(a.Hour, a.Minute, 0).CompareTo(new TimeSpan(b.Hour, b.Minute, 0));
        }
    }
}
