using System;
using System.Collections.Generic;
using System.IO;
using Alnolor.Componentes;

namespace Alnolor.MGV6.Comuns
{
    /// <summary>
    /// Opções do arquivo MGV6.ini da pasta de dados comum, uma "chave=valor" por linha; o arquivo é lido de novo quando muda.
    /// </summary>
    public static class MgvIni
    {
        public const string Arquivo = "MGV6.ini";

        private static Dictionary<string, string> valores;

        private static DateTime dataLeitura = DateTime.MinValue;

        public static void VerificaSePrecisaRecarregar()
        {
            string arquivo = Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), Arquivo);
            DateTime data = File.Exists(arquivo) ? File.GetLastWriteTime(arquivo) : DateTime.MinValue;
            if (valores != null && data == dataLeitura)
                return;
            Dictionary<string, string> lidos = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(arquivo))
            {
                foreach (string linha in File.ReadAllLines(arquivo))
                {
                    int igual = linha.IndexOf('=');
                    if (igual > 0)
                        lidos[linha.Substring(0, igual).Trim()] = linha.Substring(igual + 1).Trim();
                }
            }
            valores = lidos;
            dataLeitura = data;
        }

        private static string Valor(string chave)
        {
            if (valores == null)
                VerificaSePrecisaRecarregar();
            string valor;
            return valores.TryGetValue(chave, out valor) ? valor : null;
        }

        private static bool Logico(string chave)
        {
            string valor = Valor(chave);
            return valor == "1" || string.Equals(valor, "true", StringComparison.OrdinalIgnoreCase);
        }

        private static int Inteiro(string chave, int padrao)
        {
            int valor;
            return int.TryParse(Valor(chave), out valor) ? valor : padrao;
        }

        public static bool Controle_GeraLogDebug { get { return Logico("Controle_GeraLogDebug"); } }

        public static bool Controle_LimitarComunicacao { get { return Logico("Controle_LimitarComunicacao"); } }

        public static bool Controle_MantemCargaAlterados { get { return Logico("Controle_MantemCargaAlterados"); } }

        public static bool GeraLogThreadsEHandles { get { return Logico("GeraLogThreadsEHandles"); } }

        public static int Controle_MaxThreadsComunicacao { get { return Inteiro("Controle_MaxThreadsComunicacao", 20); } }

        public static int Controle_SleepInicial { get { return Inteiro("Controle_SleepInicial", 1000); } }

        public static int Controle_SleepFinal { get { return Inteiro("Controle_SleepFinal", 3000); } }

        public static int QtdeMaximaLogsParaManter { get { return Inteiro("QtdeMaximaLogsParaManter", 100000); } }

        public static int Controle_TimeOutVerificacaoEstadoEmMs { get { return Inteiro("Controle_TimeOutVerificacaoEstadoEmMs", 30000); } }

        public static int Controle_TimeOutCargaCompletaEmMs { get { return Inteiro("Controle_TimeOutCargaCompletaEmMs", 600000); } }

        public static int Controle_TimeOutCargaAlteradosEmMs { get { return Inteiro("Controle_TimeOutCargaAlteradosEmMs", 120000); } }
    }
}
