/*
 * Loads the single security-policy row (PSE_CODIGO = 1) into a PoliticaSegurancaTO and keeps it in
 * FPoliticaSegurancaTO. A static shortcut opens an instance for the management-tables store and
 * returns only the encryption algorithm from that row. Nothing is written, since the persistence
 * overrides are empty.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using System.Collections.Generic;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Política de segurança: o registro único de TBPOLITICASEGURANCA.</summary>
    public class PoliticaSegurancaNegocio : AbstractNegocio
    {
        public PoliticaSegurancaNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        public PoliticaSegurancaTO CarregaPoliticaSegurancaAtual()
        {
            // When no row has code 1 the result is a default TO, not null, so callers get an
            // object either way.
            DataRow linha = ConsultaLinha("SELECT * FROM TBPOLITICASEGURANCA WHERE PSE_CODIGO = 1");
            // The assignment both caches the TO in FPoliticaSegurancaTO and returns it, and each
            // call replaces the cached one.
            return FPoliticaSegurancaTO = linha == null ? new PoliticaSegurancaTO() : new PoliticaSegurancaTO
            {
                AlgoritimoCriptografia = (TipoCriptografiaEnum)Inteiro(linha, "PSE_ALGORITIMOCRIPTOGRAFIA"),
                LocalChaveCriptografia = Texto(linha, "PSE_LOCALCHAVECRIPTOGRAFIA"),
                LocalArquivoAtualizacao = Texto(linha, "PSE_LOCALARQUIVOATUALIZACAO"),
                AtivaCargaRemotaTCP = Flag(linha, "PSE_ATIVA_CARGA_REMOTA_TCP")
            };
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

        public PoliticaSegurancaNegocio()
        {
        }

        public PoliticaSegurancaTO FPoliticaSegurancaTO { get; set; }

        /// <summary>Tipo de integração do sistema: o algoritmo da política das tabelas de gerenciamento.</summary>
        public static TipoCriptografiaEnum ObtemTipoIntegracao()
        {
            // The using block disposes the instance after the single read, so the caller needs no
            // open object for this call.
            using (PoliticaSegurancaNegocio negocio = new PoliticaSegurancaNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                return negocio.CarregaPoliticaSegurancaAtual().AlgoritimoCriptografia;
        }
    }
}
