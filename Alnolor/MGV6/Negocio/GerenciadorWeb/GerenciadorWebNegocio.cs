/*
 * Turns scale requests into database work for one store. The static EncontraBalancaPorIP finds
 * which store and scale an IP belongs to. An instance bound to that store code then updates load
 * numbers and saves transactions. Transaction messages arrive as encrypted text:
 * MontaEstruturaTransacao decrypts them and maps them onto an EstruturasGW struct. Salva then
 * turns the ASCII fields into a TransacaoBalancaTO with units scaled and inserts it.
 * Trata_TransacaoRaw stores the text unchanged instead. IpBalanca, set by the caller, goes with
 * every insert.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.Criptografia;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.GerenciadorWeb.Estrutura;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Negocio.GerenciadorWeb
{
    /// <summary>
    /// Trabalho do Gerenciador Web sobre o banco da loja: número de carga, transações e pesagens das balanças.
    /// </summary>
    public class GerenciadorWebNegocio
    {
        /// <summary>
        /// Store database that every instance method uses; fixed at construction.
        /// </summary>
        private readonly int codigoLoja;

        /// <summary>
        /// Saved with each transaction; the raw insert writes an empty string when it is null.
        /// </summary>
        public string IpBalanca { get; set; }

        public GerenciadorWebNegocio(int loja)
        {
            codigoLoja = loja;
        }

        /// <summary>A loja e a balança do IP, na primeira loja do arquivo que tiver uma balança com ele; null quando nenhuma.</summary>
        public static DadosLojaEBalanca EncontraBalancaPorIP(string ip, bool carregaNumeroCarga)
        {
            // Stores are tried in list order; a store whose connection check fails is skipped, so
            // its scales cannot be found this way.
            foreach (LojaTO loja in LojaNegocio.RetornaListaSomenteLojas())
            {
                using (BalancaNegocio negocio = new BalancaNegocio(loja.CodigoInt))
                {
                    if (!negocio.ValidaConexao(true))
                        continue;
                    int codigo = negocio.SelecionaCodigoPorIP(ip);
                    // Code 0 means no scale in this store has that IP.
                    if (codigo == 0)
                        continue;
                    BalancaTO balanca = negocio.SelecionaPorCodigo(codigo);
                    // numeroCargaPrograma is 0, not the stored value, when carregaNumeroCarga is
                    // false.
                    return new DadosLojaEBalanca
                    {
                        loja = loja,
                        codigoBalanca = codigo,
                        balancaIP = ip,
                        numeroCargaPrograma = carregaNumeroCarga ? balanca.NumeroCargaPrograma : 0,
                        CodigoTipoBalanca = balanca.CodTipoBalanca,
                        vigencia = DateTime.Now
                    };
                }
            }
            return null;
        }

        /// <summary>Guarda o número de carga da balança e lê o do programa, que é a resposta.</summary>
        public void Trata_NumeroDeCarga(DadosLojaEBalanca dados, int numCarga, int cargaBalanca)
        {
            // Works in this instance's store, not in dados.loja.
            using (BalancaNegocio negocio = new BalancaNegocio(codigoLoja))
            {
                // The scale's number is written first; the program's number is then read back into
                // dados for the reply.
                negocio.MarcaNumeroCargaBalanca(dados.codigoBalanca, numCarga);
                dados.numeroCargaPrograma = negocio.SelecionaNumeroCargaProgramaPorBalanca(dados.codigoBalanca);
            }
        }

        public static T MontaEstruturaTransacao<T>(string dadosCriptografados)
        {
            // The struct is boxed into an object so ByteArrayToStructure can fill it through ref;
            // the cast below unboxes the filled copy.
            object estrutura = Activator.CreateInstance<T>();
            Metodos.ByteArrayToStructure(CriptografiaMGV6.RetiraCriptografiaOperadorByteArray(dadosCriptografados), ref estrutura);
            return (T)estrutura;
        }

        public int Trata_Transacao(string dados, bool auditoria)
        {
            // A plain transaction has no lot, and the audit flag comes from the caller.
            Salva(MontaEstruturaTransacao<EstruturasGW.InfoTransacao>(dados), string.Empty, auditoria);
            return (int)MensagemRetornoWeb.Mgv_True;
        }

        public string Trata_PesagemRealizada(string dados)
        {
            // Pesagens use the 113-byte layout and are always saved as audited, together with
            // their lot text.
            EstruturasGW.InfoPesagemBalancaComLote pesagem = MontaEstruturaTransacao<EstruturasGW.InfoPesagemBalancaVersao201501>(dados).InfoPesagemBalancaComLote;
            Salva(pesagem.InfoPesagemBalanca.InfoTransacao, Campo(pesagem.Lote), true);
            // Same success code as Trata_Transacao, but returned as text.
            return ((int)MensagemRetornoWeb.Mgv_True).ToString();
        }

        /// <summary>Com a sincronização global, a transação fica guardada como chegou para o envio ao MGV6 Global.</summary>
        public int Trata_TransacaoRaw(int opcode, string dados)
        {
            using (TransacaoBalancaNegocio negocio = new TransacaoBalancaNegocio(codigoLoja))
            {
                // The insert is parameterized, and the timestamp comes from the database server.
                negocio.Executa("INSERT INTO TBTRANSACAOBALANCARAW (TBR_OPCODE, TBR_DADOS, TBR_IP, TBR_DATA) VALUES (@opcode, @dados, @ip, CURRENT_TIMESTAMP)",
                    new SqlParameter("@opcode", opcode), new SqlParameter("@dados", dados), new SqlParameter("@ip", IpBalanca ?? string.Empty));
            }
            return (int)MensagemRetornoWeb.Mgv_True;
        }

        private void Salva(EstruturasGW.InfoTransacao info, string lote, bool auditada)
        {
            // Validade is read first because it decides whether DataValidade is null.
            string validade = Campo(info.Validade);
            // Peso "0001250" gives 1250 / 1000 = 1.25 and Preco "0000999" gives 9.99; a Validade
            // of "00000000" trims to "" and becomes null; an empty or non-numeric numeric field
            // makes the Convert calls throw.
            TransacaoBalancaTO transacao = new TransacaoBalancaTO
            {
                Balanca = Convert.ToInt32(Campo(info.Balanca)),
                CodigoDoOperador = Campo(info.Operador),
                Item = Convert.ToInt32(Campo(info.Item)),
                Descritivo = Campo(info.Descritivo),
                Peso = Convert.ToDecimal(Campo(info.Peso)) / 1000,
                Preco = Convert.ToDecimal(Campo(info.Preco)) / 100,
                PrecoTotal = Convert.ToDecimal(Campo(info.Total)) / 100,
                PesoTara = Convert.ToDecimal(Campo(info.Tara)) / 1000,
                Quantidade = Convert.ToInt32(Campo(info.Quantidade)),
                CodigoDaTransacao = Convert.ToInt64(Campo(info.Sequencial)),
                Data = DateTime.ParseExact(Campo(info.DataHora), "yyyyMMddHHmmss", CultureInfo.InvariantCulture),
                DataValidade = validade.Trim('0').Length == 0 ? (DateTime?)null : DateTime.ParseExact(validade, "yyyyMMdd", CultureInfo.InvariantCulture)
            };
            // The insert also receives the lot, the audit flag and IpBalanca.
            using (TransacaoBalancaNegocio negocio = new TransacaoBalancaNegocio(codigoLoja))
                negocio.Insere(transacao, lote, auditada, IpBalanca);
        }

        /// <summary>
        /// Removes NUL padding anywhere in the text and then trims whitespace, so "OP1" followed by
        /// seven NULs gives "OP1".
        /// </summary>
        private static string Campo(byte[] bytes)
        {
            return Metodos.ConvertByteListToString(bytes).Replace("\0", string.Empty).Trim();
        }
    }
}
