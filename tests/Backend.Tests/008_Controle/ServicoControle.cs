using System;
using System.Diagnostics;
using System.Reflection;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Backend.Tests.Part008
{
    /// <summary>
    /// O srvControle como os testes o ligam: o LojasController que o serviço inicia, o LojaController de uma loja (o worker),
    /// e as balanças TCP do stand-in stubs/Balanca.
    /// </summary>
    public static class ServicoControle
    {
        private const BindingFlags Membros = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
        private static readonly Type TipoLojas = typeof(Controle.srvControle).Assembly.GetType("Controle.Controller.LojasController");
        private static readonly Type TipoLoja = typeof(Controle.srvControle).Assembly.GetType("Controle.Controller.LojaController");

        public static void Chama(string metodo)
        {
            ChamaEm(TipoLojas.GetProperty("Instancia").GetValue(null), metodo);
        }

        public static object ChamaEm(object objeto, string metodo, params object[] argumentos)
        {
            return objeto.GetType().GetMethod(metodo, Membros).Invoke(objeto, argumentos);
        }

        /// <summary>
        /// O worker da loja como o serviço o inicia (os campos de LojaController.Inicializa, sem a thread), com a configuração
        /// que a thread carrega primeiro.
        /// </summary>
        public static object Loja(int codigo)
        {
            InformacoesMGV.VerificaSeEModoCentral();
            LojaTO loja = LojaNegocio.RetornaLoja(codigo);
            object worker = Activator.CreateInstance(TipoLoja, true);
            TipoLoja.GetField("_CodigoLoja", Membros).SetValue(worker, codigo.ToString());
            TipoLoja.GetField("_StringConexao", Membros).SetValue(worker, loja.StringConexaoSenhaDesmascarada);
            TipoLoja.GetField("_StringConexaoBase", Membros).SetValue(worker, (LojaNegocio.RetornaDadosCentral() ?? loja).StringConexaoSenhaDesmascarada);
            TipoLoja.GetField("threadAtiva", Membros).SetValue(worker, true);
            ChamaEm(worker, "CarregaDadosCFG");
            return worker;
        }

        /// <summary>
        /// Roda cada comunicação pendente da fila da loja como o worker a roda depois da verificação de ativação
        /// (LojaController.ExecutaComunicacaoPendente): SalvaEstadoNaFilaComunicacao(IniciaEmAndamento) e ExecutaComunicacao.
        /// </summary>
        public static void ExecutaFila(object worker)
        {
            int codigo = Convert.ToInt32(TipoLoja.GetProperty("CodigoLoja").GetValue(worker));
            using (FilaComunicacaoNegocio fila = new FilaComunicacaoNegocio(codigo))
            using (ConfiguracaoComunicacaoNegocio pedidos = new ConfiguracaoComunicacaoNegocio(codigo))
                foreach (FilaComunicacaoTO item in fila.SelecionaPendencias())
                {
                    ChamaEm(worker, "SalvaEstadoNaFilaComunicacao", item, EstadoComunicacaoEnum.IniciaEmAndamento);
                    ChamaEm(worker, "ExecutaComunicacao", pedidos.SelecionaPorCodigo(item.CodigoConfComunicacao), item);
                }
        }

        public static Process IniciaBalanca(int porta, string pasta)
        {
            Process processo = Process.Start(new ProcessStartInfo("mono", "Balanca.exe servidor " + porta + " " + pasta) { UseShellExecute = false, RedirectStandardOutput = true });
            processo.StandardOutput.ReadLine();
            return processo;
        }
    }
}
