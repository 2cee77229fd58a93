using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class BalancaNegocio : AbstractNegocio
    {
        public BalancaNegocio()
        {
        }

        public BalancaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public bool Ativa { get; set; }

        public int CodDepartamento { get; set; }

        public int? CodEtiqueta { get; set; }

        public int? CodMsgPublicitaria { get; set; }

        public int CodParametro { get; set; }

        public int? CodTeclado { get; set; }

        public int? CodTexto { get; set; }

        public string DeviceId { get; set; }

        public string SharedKey { get; set; }

        public string NumeroSerie { get; set; }

        public string LoteFabricacao { get; set; }

        public EstadoBalancaControleEnum EstadoUltimaCom { get; set; }

        public InformacoesDMPTO InformacoesDMP { get; set; }

        public bool PossuiDadosDMP { get; set; }

        public int NumeroCargaBalanca { get; set; }

        public int NumeroCargaPrograma { get; set; }

        public int NumeroEtiquetaImpressa { get; set; }

        public string VersaoBalanca { get; set; }

        public List<AbstractTO> SelecionaTOs(bool ativas)
        {
            throw new NotImplementedException();
        }

        public List<AbstractTO> SelecionaTOs(string consulta, bool ativas)
        {
            throw new NotImplementedException();
        }

        public BalancaTO SelecionaPorCodigo(int codigo, bool ativas = false)
        {
            throw new NotImplementedException();
        }

        public Tuple<int, int> SelecionaNumeroCargaProgramaPorBalancaTabelaSupervisao(int codigoBalanca, bool alterados)
        {
            throw new NotImplementedException();
        }

        public void MarcaNumeroCargaBalanca(int codigoBalanca, int numeroCarga)
        {
            throw new NotImplementedException();
        }

        public void AtualizaDados(BalancaTO balanca)
        {
            throw new NotImplementedException();
        }

        public void AtualizaDadosAutoManager()
        {
            throw new NotImplementedException();
        }

        public static bool VerificaSeBalancaEstaAutorizadaParaComunicar(bool conteudoDMP, InformacoesDMPTO informacoesDMP, short codLoja)
        {
            throw new NotImplementedException();
        }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
