using System;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comunicacao;
using Alnolor.MGV6.Comuns;

namespace Alnolor.MGV6.Negocio.Controller
{
    public static class GerenciadorDeRedeController
    {
        /// <summary>
        /// Testa o gerenciador de rede: o aberto pelo Controle ou, sem ele, um aberto só para o teste na porta dada.
        /// Verdadeiro quando o gerenciador informa sua versão.
        /// </summary>
        public static bool Testa(GerenciadorRede gerenciador, int portaSerial, int codigoCfg)
        {
            GerenciadorRede teste = gerenciador;
            try
            {
                if (teste == null)
                {
                    teste = new GerenciadorRede();
                    teste.Inicializa(true, portaSerial);
                }
                string versao = teste.SolicitaVersao();
                LoggerApp.GeraLog(string.Format("Teste do gerenciador de rede COM{0}: {1}", portaSerial, versao == string.Empty ? "sem resposta" : versao), CategoriaLogAplicacao.Informacao, informacoesAdicionais: "Cfg: " + codigoCfg, gravaNoBD: true);
                return versao != string.Empty;
            }
            catch (Exception e)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERROS, e, typeof(GerenciadorDeRedeController).ToString(), "Testa", false, true);
                return false;
            }
            finally
            {
                if (gerenciador == null && teste != null)
                    teste.Fecha();
            }
        }
    }
}
