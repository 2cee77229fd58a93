using System;
using System.Collections.Generic;
using System.Linq;
using Alnolor.MGV6.Comuns;

namespace CargaRemota.Controller
{
    /// <summary>
    /// Classe que representa o argumento de sincronização
    /// </summary>
    public class SincronizacaoDeLojaArgument
    {
        #region Variáveis
        /// <summary>
        /// The constructor creates it empty; the setter can replace it, including with null, which
        /// Total tolerates.
        /// </summary>
        private List<SincronizacaoDados> _sincronizacoes;
        private Int32 total = 0;
        
        #endregion

        /// <summary>
        /// Construtor
        /// </summary>
        public SincronizacaoDeLojaArgument()
        {
            Inicializa();
        }

        /// <summary>
        /// Inicializa objeto
        /// </summary>
        private void Inicializa()
        {
            _sincronizacoes = new List<SincronizacaoDados>();
        }

        /// <summary>
        /// Detalhe de sincronização
        /// </summary>
        public PedidoSincronizacaoDetalheTO Detalhe { get; set; }
        
        /// <summary>
        /// Numero de importação
        /// </summary>
        public Int32 NumeroDaImportacao { get; set; }

        /// <summary>
        /// Resultado da sincronização
        /// </summary>
        public Boolean Resultado { get; set; }

        /// <summary>
        /// Status da thread
        /// </summary>
        public Boolean IsActive { get; set; }

        /// <summary>
        /// Lista de sincronizações
        /// </summary>
        public List<SincronizacaoDados> SincronizacoesDados
        {
            get { return _sincronizacoes; }
            set { _sincronizacoes = value; }
        }

        /// <summary>
        /// Total de Registros
        /// </summary>
        public Int32 Total
        {
            get
            {
                // The sum is computed once and cached. After it turns positive, later changes to
                // the list or to each Total are not seen. A sum of 0 is recomputed on every read.
                if (total <= 0)
                {
                    if (_sincronizacoes != null)
                    { 
                        foreach (SincronizacaoDados sincDados in _sincronizacoes)
                            total += sincDados.Total;
                    }
                }
                return total;
            }
        }

        /// <summary>
        /// Mensagens 
        /// </summary>
        public String Mensagens
        {
            // Only non-empty messages are joined, e.g. "a" and "b" give "a; b"; kinds with no
            // message add nothing.
            get { return String.Join("; ", _sincronizacoes.Select(p => p.Mensagem).Where(p => !String.IsNullOrEmpty(p)).ToArray()); }
        }
    }
}
