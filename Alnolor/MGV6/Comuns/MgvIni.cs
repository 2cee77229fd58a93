/*
 * Reads MGV6.INI from the common data folder and exposes each setting as a typed static property
 * with its own default. Every read goes through Texto, which loads the file on first use. After
 * that, the values change only when VerificaSePrecisaRecarregar is called and finds a new write
 * time or a different folder. Logico and Inteiro convert the raw text and fall back to the default
 * when the key is missing or the text does not convert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alnolor.Componentes;

namespace Alnolor.MGV6.Comuns
{
    /// <summary>
    /// Chaves do arquivo MGV6.INI da pasta de dados comum, uma "CHAVE=valor" por linha; chave ausente vale o padrão.
    /// </summary>
    public static class MgvIni
    {
        private const string Arquivo = "MGV6.INI";
        /// <summary>
        /// Keys compare ignoring case, so a line "gw_geralogdebug=1" sets GW_GeraLogDebug; a reload
        /// replaces this reference with a new dictionary instead of editing it.
        /// </summary>
        private static Dictionary<string, string> valores = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// MinValue stands for a missing file, so while the file stays absent the time keeps
        /// matching and no reload happens.
        /// </summary>
        private static DateTime dataArquivo = DateTime.MinValue;
        /// <summary>
        /// Null until the first load; Texto checks it to trigger that load.
        /// </summary>
        private static string pastaLida;

        /// <summary>Relê o arquivo quando ele mudou (ou a pasta de dados mudou).</summary>
        public static void VerificaSePrecisaRecarregar()
        {
            string pasta = InfoProduto.AreaSalvacaoDadosComum();
            string caminho = Metodos.CompositeFullPath(pasta, Arquivo);
            DateTime data = File.Exists(caminho) ? File.GetLastWriteTime(caminho) : DateTime.MinValue;
            // Both the write time and the folder must match to skip the read, so a different
            // folder reloads even when its file has the same time.
            if (data == dataArquivo && pasta == pastaLida)
                return;
            // Parses into a new dictionary, so the shared one stays untouched until parsing is
            // done.
            Dictionary<string, string> lidos = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(caminho))
            {
                foreach (string linha in File.ReadAllLines(caminho))
                {
                    // Only the first '=' splits the line: " A = B=C " gives key "A" and value
                    // "B=C" after trimming. A line with no '=', or one that starts with '=', is
                    // skipped. A later line for the same key overwrites an earlier one.
                    int igual = linha.IndexOf('=');
                    if (igual > 0)
                        lidos[linha.Substring(0, igual).Trim()] = linha.Substring(igual + 1).Trim();
                }
            }
            valores = lidos;
            dataArquivo = data;
            pastaLida = pasta;
        }

        /// <summary>
        /// Forces a load only when nothing has been loaded yet; otherwise it returns what the last
        /// load read, or padrao when the key is absent.
        /// </summary>
        private static string Texto(string chave, string padrao)
        {
            if (pastaLida == null)
                VerificaSePrecisaRecarregar();
            string valor;
            return valores.TryGetValue(chave, out valor) ? valor : padrao;
        }

        /// <summary>
        /// Only "1" or "true" in any letter case give true; any other value that is present,
        /// including "0", "yes" or an empty value, gives false rather than padrao.
        /// </summary>
        private static bool Logico(string chave, bool padrao)
        {
            string valor = Texto(chave, null);
            return valor == null ? padrao : valor == "1" || valor.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A missing key, empty text, non-numeric text or a number beyond the int range, such as
        /// 3000000000, all give padrao.
        /// </summary>
        private static int Inteiro(string chave, int padrao)
        {
            int valor;
            return int.TryParse(Texto(chave, null), out valor) ? valor : padrao;
        }

        /// <summary>
        /// Each property converts on every access and keeps nothing, so a reload shows on the next
        /// read.
        /// </summary>
        public static bool GW_UtilizaAbortParaFinalizarThreads => Logico("GW_UtilizaAbortParaFinalizarThreads", true);
        public static bool GW_UtilizaJoinParaFinalizarThreads => Logico("GW_UtilizaJoinParaFinalizarThreads", true);
        public static bool GW_GeraLogDebug => Logico("GW_GeraLogDebug", false);
        public static bool GW_GeraLogMsgTCP => Logico("GW_GeraLogMsgTCP", false);
        public static bool GW_GeraLogCargaAutomatica => Logico("GW_GeraLogCargaAutomatica", false);
        public static bool GW_GeraLogIoT => Logico("GW_GeraLogIoT", false);
        public static bool GW_SolicitaStatusConexoesTCP => Logico("GW_SolicitaStatusConexoesTCP", true);
        public static bool GW_FinalizaThreadProtocoloQuandoFilaZerar => Logico("GW_FinalizaThreadProtocoloQuandoFilaZerar", false);
        public static bool GW_EstabelecimentoDeClientsSincrono => Logico("GW_EstabelecimentoDeClientsSincrono", false);
        public static bool GW_VerificarConexoesFechadasEmBackGround => Logico("GW_VerificarConexoesFechadasEmBackGround", false);
        public static bool GW_RespeitaFlagServerTransmitindo => Logico("GW_RespeitaFlagServerTransmitindo", false);
        public static bool GW_PermiteIpsRepetidosNoServerTCP => Logico("GW_PermiteIpsRepetidosNoServerTCP", false);
        /// <summary>Com 1, um segundo Painel de Controle não abre.</summary>
        public static bool PainelControle_ApenasUmaInstanciaRodando => Logico("PainelControle_ApenasUmaInstanciaRodando", false);
        public static int GW_TamanhoCodigoComandaExito => Inteiro("GW_TamanhoCodigoComandaExito", 6);
        public static int Controle_TipoCargaAutomaticaRepetida => Inteiro("Controle_TipoCargaAutomaticaRepetida", 0);

        /// <summary>"HH:mm|MB": depois do horário, reinicia com a memória acima do limite.</summary>
        public static string GW_HorarioVerificarGW => Texto("GW_HorarioVerificarGW", string.Empty);
        /// <summary>Endereço da nuvem IoT para onde o ConectorIoT envia as mensagens das balanças (vazio: não envia).</summary>
        public static string IoT_UrlNuvem => Texto("IoT_UrlNuvem", string.Empty);

        public static bool Controle_GeraLogDebug => Logico("Controle_GeraLogDebug", false);
        public static bool Controle_LimitarComunicacao => Logico("Controle_LimitarComunicacao", false);
        public static bool Controle_MantemCargaAlterados => Logico("Controle_MantemCargaAlterados", false);
        public static bool GeraLogThreadsEHandles => Logico("GeraLogThreadsEHandles", false);
        public static int Controle_MaxThreadsComunicacao => Inteiro("Controle_MaxThreadsComunicacao", 20);
        public static int Controle_SleepInicial => Inteiro("Controle_SleepInicial", 1000);
        public static int Controle_SleepFinal => Inteiro("Controle_SleepFinal", 3000);
        public static int QtdeMaximaLogsParaManter => Inteiro("QtdeMaximaLogsParaManter", 100000);
        /// <summary>
        /// Going by the names, which give milliseconds, the defaults are 30 seconds, 10 minutes and
        /// 2 minutes.
        /// </summary>
        public static int Controle_TimeOutVerificacaoEstadoEmMs => Inteiro("Controle_TimeOutVerificacaoEstadoEmMs", 30000);
        public static int Controle_TimeOutCargaCompletaEmMs => Inteiro("Controle_TimeOutCargaCompletaEmMs", 600000);
        public static int Controle_TimeOutCargaAlteradosEmMs => Inteiro("Controle_TimeOutCargaAlteradosEmMs", 120000);

        public static int CR_SleepInicial => Inteiro("CR_SleepInicial", 1000);
        public static int CR_SleepFinal => Inteiro("CR_SleepFinal", 10000);
        /// <summary>
        /// Defaults to port 9301 when the key is absent or not a number.
        /// </summary>
        public static int CR_PortaCargaRemotaTCP => Inteiro("CR_PortaCargaRemotaTCP", 9301);
    }
}
