using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Agendamentos de comunicação com as balanças (tabela TBAGENDAMENTO).</summary>
    public class AgendamentoNegocio : AbstractNegocio
    {
        public AgendamentoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBAGENDAMENTO";
        }

        public List<AbstractTO> SelecionaTOs()
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            foreach (DataRow linha in Consulta("SELECT * FROM TBAGENDAMENTO ORDER BY AGE_CODIGO").Tables[0].Rows)
            {
                lista.Add(new AgendamentoTO
                {
                    Codigo = Convert.ToString(linha["AGE_CODIGO"]),
                    Ativado = Convert.ToInt32(linha["AGE_ATIVADO"]) == 1,
                    PeriodoExecucao = Convert.ToInt32(linha["AGE_PERIODOEXECUCAO"]) == 1,
                    DataExecucao = Convert.ToDateTime(linha["AGE_DATAEXECUCAO"]),
                    HoraExecucao = Convert.ToDateTime(linha["AGE_HORAEXECUCAO"]),
                    ConfiguracaoComunicao = new ConfiguracaoComunicacaoTO
                    {
                        Tipo = (TipoConfiguracaoComunicacaoEnum)Convert.ToInt32(linha["CFC_TIPO"]),
                        Programa = Convert.ToString(linha["CFC_PROGRAMA"]).Trim(),
                        Solicitante = "AGENDAMENTO"
                    }
                });
            }
            return lista;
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
