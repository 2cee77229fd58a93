using System.Data.SqlClient;
using System.Reflection;
using Alnolor.MGV6.Comuns.Enums;
using GerenciadorWeb.Controller;
using Xunit;

namespace Backend.Tests.Part006
{
    /// <summary>Central no modo NAT: a loja da balança é a do endereço de onde ela chega (o da loja no arquivo de lojas).</summary>
    [Collection("Registro")]
    public class ModoNatTests
    {
        [Fact]
        public void CentralNatAchaALojaPeloEnderecoDaLoja()
        {
            Banco.Cria("gw_central");
            Banco.Cria("gw_loja2");
            Banco.Executa("gw_central", "INSERT INTO TBPOLITICASEGURANCA (PSE_CODIGO, PSE_ALGORITIMOCRIPTOGRAFIA) VALUES (1, @nat)", new SqlParameter("@nat", (int)TipoCriptografiaEnum.Chave_Aes_Nat));
            Banco.Executa("gw_loja2", "INSERT INTO TBCFGPAINELCONTROLE VALUES (1, '127.0.0.1', 46112); INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ENDERECOIP, BAL_NUMEROCARGAPROGRAMA) VALUES (7, '192.168.0.7', 321)");
            Banco.PastaDados("gerenciadorweb-nat", "-1|Central|" + Banco.StringConexao("gw_central"), "2|Loja 2|" + Banco.StringConexao("gw_loja2") + "||127.0.0.1");
            LojasController.Instancia.Inicializa();
            try
            {
                // Retries until the reply matches, giving each attempt 3 s, since the controller
                // first has to read the store list and open store 2's port.
                Programa.Espera(() => Balanca.ClienteGerenciadorWeb.Envia("127.0.0.1", 46112, new[] { "carga", "07", "0042" }, 3000) == "50:0321", "número de carga da balança 7 da loja 2", 90);
            }
            finally
            {
                LojasController.Instancia.Encerra();
                // Resets the singleton's private NAT flag so later tests in the collection do not
                // start it in NAT mode.
                typeof(LojasController).GetField("utilizaCFGServidorNAT", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(LojasController.Instancia, false);
            }
        }
    }
}
