/*
 * Base of every data step. Its constructor stores the parameter and immediately calls
 * CarregaDados, so each subclass loads its data while being built. Sincroniza later pushes that
 * data and reports problems through Mensagem, with ObtemErro joining the messages.
 */
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
using System.Collections.Generic;
using System.Linq;

namespace CargaRemota
{
    public abstract class SincronizacaoDados
    {
        /// <summary>
        /// Subclasses set this from OrdemDeSincronizacaoEnum after loading; it stays 0 otherwise.
        /// </summary>
        private int _Ordem = 0;
        private string _Nome;
        private ParametroDaSincronizacao _parametro;
        public abstract bool Sincroniza();
        public abstract void CarregaDados();

        public int Ordem
        {
            get { return _Ordem; }
            set 
            {
                _Ordem = value;
            }
        }

        public string Nome
        {
            get { return _Nome; }
            set { _Nome = value; }
        }

        public string Mensagem { get; set; }

        public ParametroDaSincronizacao Parametro
        {
            get { return _parametro; }
            set { _parametro = value; }
        }

        public SincronizacaoDados(ParametroDaSincronizacao parametro)
        {
            _parametro = parametro;
            // This virtual call runs before the subclass constructor body, so CarregaDados must
            // rely only on Parametro and field initializers.
            CarregaDados();
        }


        public int Total { get; set; }

        /// <summary>
        /// Joins each Msg with "; ": results "a" and "b" give "a; b". Null or empty input gives an
        /// empty string.
        /// </summary>
        protected string ObtemErro(IEnumerable<ERetornoImp> retornoImportacao)
        {
            var ret = string.Empty;
            if (retornoImportacao != null && retornoImportacao.Any())
                ret = string.Join("; ", retornoImportacao.Select(p => p.Msg).ToArray());

            return ret;
        }

        protected string ObtemErro(params ERetornoExp[] retornoImportacao)
        {
            var ret = string.Empty;
            if (retornoImportacao != null && retornoImportacao.Any())
                ret = string.Join("; ", retornoImportacao.Select(p => p.Msg).ToArray());

            return ret;
        }
    }
}
