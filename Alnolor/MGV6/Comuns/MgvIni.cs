using System;
using System.Collections.Generic;
using System.IO;
using Alnolor.Componentes;

namespace Alnolor.MGV6.Comuns
{
    /// <summary>
    /// Chaves "NOME=valor" do arquivo MGV6.INI da pasta de dados comum; sem o arquivo valem os padrões.
    /// </summary>
    public static class MgvIni
    {
        private static Dictionary<string, string> chaves = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static DateTime dataLida = DateTime.MinValue;

        private static string Arquivo
        {
            get { return Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), "MGV6.INI"); }
        }

        public static void VerificaSePrecisaRecarregar()
        {
            DateTime data = File.Exists(Arquivo) ? File.GetLastWriteTime(Arquivo) : DateTime.MinValue;
            if (data == dataLida)
                return;
            Dictionary<string, string> lidas = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(Arquivo))
            {
                foreach (string linha in File.ReadAllLines(Arquivo))
                {
                    int igual = linha.IndexOf('=');
                    if (igual > 0)
                        lidas[linha.Substring(0, igual).Trim()] = linha.Substring(igual + 1).Trim();
                }
            }
            chaves = lidas;
            dataLida = data;
        }

        private static int Inteiro(string chave, int padrao)
        {
            VerificaSePrecisaRecarregar();
            string valor;
            int numero;
            return chaves.TryGetValue(chave, out valor) && int.TryParse(valor, out numero) ? numero : padrao;
        }

        public static int CR_SleepInicial
        {
            get { return Inteiro("CR_SleepInicial", 1000); }
        }

        public static int CR_SleepFinal
        {
            get { return Inteiro("CR_SleepFinal", 10000); }
        }

        /// <summary>Porta da carga remota por TCP.</summary>
        public static int CR_PortaCargaRemotaTCP
        {
            get { return Inteiro("CR_PortaCargaRemotaTCP", 9301); }
        }
    }
}
