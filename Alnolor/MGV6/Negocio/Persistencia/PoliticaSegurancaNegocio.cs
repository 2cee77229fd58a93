using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Política de segurança (tabela POLITICA_SEGURANCA, uma linha de CODIGO 1; ALGORITIMO_CRIPTOGRAFIA = nome
    /// do valor de TipoCriptografiaEnum).
    /// </summary>
    public class PoliticaSegurancaNegocio : AbstractNegocio
    {
        public PoliticaSegurancaNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "POLITICA_SEGURANCA";
        }

        public PoliticaSegurancaTO FPoliticaSegurancaTO { get; private set; }

        public PoliticaSegurancaTO CarregaPoliticaSegurancaAtual()
        {
            Localiza("CODIGO", 1);
            return FPoliticaSegurancaTO;
        }

        /// <summary>Tipo de integração do sistema: o algoritmo da política das tabelas de gerenciamento.</summary>
        public static TipoCriptografiaEnum ObtemTipoIntegracao()
        {
            using (PoliticaSegurancaNegocio negocio = new PoliticaSegurancaNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                return negocio.CarregaPoliticaSegurancaAtual().AlgoritimoCriptografia;
        }

        public override void LimpaCampos()
        {
            FPoliticaSegurancaTO = new PoliticaSegurancaTO();
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            FPoliticaSegurancaTO = new PoliticaSegurancaTO
            {
                AlgoritimoCriptografia = (TipoCriptografiaEnum)Enum.Parse(typeof(TipoCriptografiaEnum), Texto(linha, "ALGORITIMO_CRIPTOGRAFIA")),
                LocalChaveCriptografia = Texto(linha, "LOCAL_CHAVE_CRIPTOGRAFIA"),
                LocalArquivoAtualizacao = Texto(linha, "LOCAL_ARQUIVO_ATUALIZACAO"),
                AtivaCargaRemotaTCP = Flag(linha, "ATIVA_CARGA_REMOTA_TCP")
            };
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
