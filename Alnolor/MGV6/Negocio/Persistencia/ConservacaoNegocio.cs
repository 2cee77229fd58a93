/*
 * Ties TBCONSERVACAO texts to scales through the generic TextoBalancaNegocio, passing its table,
 * column prefix, link table, state column and three query names. The public methods only forward
 * to the base Registros and MarcaAtualizados.
 */
using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class ConservacaoNegocio : TextoBalancaNegocio<ConservacaoTO>
    {
        public ConservacaoNegocio()
            : base("TBCONSERVACAO", "CON", "BALCON", "BCO_ESTADO", "selecionarConservacoesAssociadasTX", "selecionarConservacoesAlteradasAssociadasTX", "selecionarConservacoesExcluidasTX")
        {
        }

        public ConservacaoNegocio(int codigoLoja)
            : this()
        {
            // The loja code is set after this(), so the table settings stay as the parameterless
            // constructor left them.
            NumeroUnidadeNegocio = codigoLoja;
        }

        public List<AbstractTO> ConsultaConservacoesAssociadasBalanca(int codigoBalanca, string sql)
        {
            // Both query methods make the same Registros call, so which rows come back depends
            // only on the sql passed in.
            return Registros(codigoBalanca, sql);
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca, string sql)
        {
            return Registros(codigoBalanca, sql);
        }

        public void MarcaConservacoesParaAtualizadas(int codigoBalanca, DateTime dataPreparacao)
        {
            MarcaAtualizados(codigoBalanca);
        }
    }
}
