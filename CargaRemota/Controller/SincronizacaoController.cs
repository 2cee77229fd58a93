using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Alnolor.MGV6.WCF;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;
using System.Runtime.Caching;
using Alnolor.MGV6.Comuns.Utils;



namespace CargaRemota.Controller
{
    /// <summary>
    /// Base for store synchronisation; owns the MGVService created through its property and
    /// releases it in Dispose.
    /// </summary>
    public abstract class SincronizacaoController : IDisposable
    {
        #region propriedades

        public PedidoSincronizacaoTO PedidoSincronizacao { get; private set; }

        public ConfiguracaoSistemaNegocio ConfiguracaoSistemaNegocio { get; private set; }

        private MGVService _MGVService;
        private readonly object _travaMGVService = new object();
        // Pool threads read it at once, so it is created under a lock: one instance, the one disposed.
        public MGVService MGVService { get { lock (_travaMGVService) return _MGVService = _MGVService ?? new MGVService(); } }
        #endregion

        #region construtores

        public SincronizacaoController(PedidoSincronizacaoTO pedidoSincronizacao, ConfiguracaoSistemaNegocio configuracaoSistemaNegocio)
        {
            PedidoSincronizacao = pedidoSincronizacao;
            ConfiguracaoSistemaNegocio = configuracaoSistemaNegocio;
        }

        /// <summary>
        /// Leaves PedidoSincronizacao null, so Sincroniza returns false without syncing.
        /// </summary>
        public SincronizacaoController()
        {
        }
        #endregion

        #region sincroniza

        /// <summary>
        /// Esta é a rotina que executa as sincronizações
        /// Esta rotina deve ser executada na criação de cada sincronismo
        /// </summary>
        /// <returns><c>true</c>, se a sincronização foi sucesso, <c>false</c> caso contrário.</returns>
        public virtual bool Sincroniza()
        {
            bool sincronizacaoComSucesso = false;

            // A null request, null details or no details return false and never reach
            // SincronizaDadosDasLojas.
            if ((PedidoSincronizacao != null) &&
                 (PedidoSincronizacao.Detalhes != null) &&
                   PedidoSincronizacao.Detalhes.Any())
            {
                // Only Imediato requests run with sincronizaManual true.
                if (PedidoSincronizacao.TipoDePedido == TipoDePedidoEnum.Imediato)
                    sincronizacaoComSucesso = SincronizaDadosDasLojas(PedidoSincronizacao.Detalhes, true);
                else
                    sincronizacaoComSucesso = SincronizaDadosDasLojas(PedidoSincronizacao.Detalhes, false);
            }
            return sincronizacaoComSucesso;
        }

        /// <summary>
        /// Sincronizas the dados das lojas.
        /// </summary>
        /// <returns><c>true</c>, if dados das lojas was sincronizada, <c>false</c> caso contrário.</returns>
        public abstract bool SincronizaDadosDasLojas(IEnumerable<PedidoSincronizacaoDetalheTO> detalhes, bool sincronizaManual = false);

        /// <summary>
        /// Sincroniza os dados de uma loja.
        /// </summary>
        /// <param name="argument">Argumento da sincronização da loja.</param>
        protected abstract void SincronizaDadosDaLoja(SincronizacaoDeLojaArgument argument);

        #endregion

        #region CarregaSincronizacoes

        /// <summary>
        /// Carrega a sincronizacoes.
        /// </summary>
        /// <param name="parametro">Parametro.</param>
        protected static IEnumerable<SincronizacaoDados> CarregaSincronizacoes(ParametroDaSincronizacao parametro)
        {
            // Every concrete subclass of SincronizacaoDados in its assembly is picked up; each
            // needs a public constructor taking ParametroDaSincronizacao, or CreateInstance throws
            // MissingMethodException. The order follows GetTypes, not Ordem.
            var query = from p in Assembly.GetAssembly(typeof(SincronizacaoDados)).GetTypes()
                        where p.IsClass && !p.IsAbstract && p.IsSubclassOf(typeof(SincronizacaoDados))
                        select p;
            // Lazy: instances are built only while enumerating, and each enumeration builds new
            // ones.
            foreach (var type in query)
                yield return (Activator.CreateInstance(type, parametro) as SincronizacaoDados);
        }

        #endregion


        #region dispose

        /// <summary>
        /// Dispose the specified disposing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected bool _disposed;
        /// <summary>
        /// Dispose the specified disposing.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> disposing.</param>
        public virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (!_disposed)
            {
                if (disposing)
                {
                    // Reads the field, not the property, so disposing never creates a service just
                    // to close it.
                    if (_MGVService != null)
                        _MGVService.Dispose();
                }
                _disposed = true;
            }
        }
        #endregion

        #region tratamento erros

        /// <summary>
        /// Logs only; the caller decides whether to go on.
        /// </summary>
        protected void TrataErro(Exception err, string metodo)
        {
            LoggerApp.GeraLog(CategoriaLogAplicacao.SincronizacaoControleSync, err, this.GetType().ToString(), metodo);
        }
        #endregion

    }
}
