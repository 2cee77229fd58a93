using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Linq;
using Microsoft.Win32;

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
        /// O serviço do Windows de nome dado, ou null quando não existe.
        /// </summary>
        public static ServiceController EncontraServico(string nome)
        {
            try
            {
                return ServiceController.GetServices().FirstOrDefault(s => s.ServiceName.Equals(nome, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string NullAsString(this object valor)
        {
            return valor == null ? string.Empty : valor.ToString();
        }

        /// <summary>Um byte por caractere (os 8 bits baixos).</summary>
        public static byte[] ConvertStringToByteList(string texto)
        {
            byte[] bytes = new byte[texto.Length];
            for (int i = 0; i < texto.Length; i++)
                bytes[i] = (byte)texto[i];
            return bytes;
        }

        public static string ConvertByteListToString(byte[] bytes)
        {
            char[] caracteres = new char[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
                caracteres[i] = (char)bytes[i];
            return new string(caracteres);
        }

        /// <summary>Completa o texto à esquerda com o caractere até o tamanho dado.</summary>
        public static string CompletaStr(string texto, char caractere, int tamanho)
        {
            return texto.PadLeft(tamanho, caractere);
        }

        /// <summary>
        /// Preenche a estrutura (layout sequencial) com os bytes; os que faltarem ficam zerados.
        /// </summary>
        public static void ByteArrayToStructure(byte[] bytes, ref object estrutura)
        {
            byte[] buffer = new byte[Marshal.SizeOf(estrutura.GetType())];
            Array.Copy(bytes, buffer, Math.Min(bytes.Length, buffer.Length));
            GCHandle fixado = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                estrutura = Marshal.PtrToStructure(fixado.AddrOfPinnedObject(), estrutura.GetType());
            }
            finally
            {
                fixado.Free();
            }
        }

        public enum VersaoSO
        {
            WINDOWS,
            OUTRO
        }

        /// <summary>
        /// WINDOWS também sob o Mono em Unix, que emula as APIs do Windows que o produto usa.
        /// </summary>
        public static VersaoSO ObtemVersaoSO()
        {
            PlatformID plataforma = Environment.OSVersion.Platform;
            return plataforma == PlatformID.Win32NT || plataforma == PlatformID.Unix ? VersaoSO.WINDOWS : VersaoSO.OUTRO;
        }

        public static int NullAsInt(object valor)
        {
            return valor == null || valor == DBNull.Value ? 0 : Convert.ToInt32(valor);
        }

        /// <summary>
        /// Tipo de inicialização do serviço, lido do registro (o Mono não tem ServiceController.StartType).
        /// </summary>
        public static ServiceStartMode TipoInicializacao(ServiceController servico)
        {
            using (RegistryKey chave = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + servico.ServiceName))
                return (ServiceStartMode)Convert.ToInt32(chave == null ? null : chave.GetValue("Start", (int)ServiceStartMode.Disabled));
        }

        /// <summary>Compacta origem em zip quando tem ao menos tamanhoMinimoKB.</summary>
        public static void CompactaArquivo(string origem, string zip, bool apagaOrigem, int tamanhoMinimoKB)
        {
            if (!File.Exists(origem) || new FileInfo(origem).Length < tamanhoMinimoKB * 1024L)
                return;
            using (ZipArchive arquivo = ZipFile.Open(zip, ZipArchiveMode.Create))
                arquivo.CreateEntryFromFile(origem, Path.GetFileName(origem));
            if (apagaOrigem)
                File.Delete(origem);
        }

        /// <summary>Compara só hora e minuto.</summary>
        public static int ComparaHora(DateTime a, DateTime b)
        {
            return new TimeSpan(a.Hour, a.Minute, 0).CompareTo(new TimeSpan(b.Hour, b.Minute, 0));
        }
    }
}
