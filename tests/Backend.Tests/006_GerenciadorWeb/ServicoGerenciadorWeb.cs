using System;
using System.Data.SqlClient;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Negocio.Persistencia;
using GerenciadorWeb.Controller;

namespace Backend.Tests.Part006
{
    /// <summary>
    /// Loja gw_loja1 com a balança 7 em 127.0.0.1, e o Gerenciador Web iniciado como o serviço o inicia, ouvindo na porta da loja.
    /// </summary>
    public class ServicoGerenciadorWeb : IDisposable
    {
        public const int Porta = 46110;
        public const string Loja = "gw_loja1";
        /// <summary>
        /// Data folder returned by Banco.PastaDados; tests write MGV6.INI and Contingencia.txt into
        /// it.
        /// </summary>
        public string Pasta { get; }

        public ServicoGerenciadorWeb()
        {
            Banco.Cria(Loja);
            Banco.Executa(Loja, "INSERT INTO TBCFGPAINELCONTROLE VALUES (1, '127.0.0.1', @porta);" +
                "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ENDERECOIP, BAL_NUMEROCARGAPROGRAMA, BAL_DEVICEID) VALUES (7, '127.0.0.1', 123, 'bal-7');" +
                "INSERT INTO TBOPERADOR (OPE_OPERADOR, OPE_SENHA, OPE_LOGOFF, OPE_TEMPOLOGOFF) VALUES ('OPE1', 'segredo', 1, 15);" +
                "INSERT INTO TBOPERADOR (OPE_OPERADOR, OPE_SENHA) VALUES ('OPE2', 'x');", new SqlParameter("@porta", Porta));
            Pasta = Banco.PastaDados("gerenciadorweb", "1|Loja 1|" + Banco.StringConexao(Loja));
            FuncionalidadesSistemaNegocio.Permite(FuncionalidadesSistemaEnum.IoT);
            LojasController.Instancia.Inicializa();
            if (!EsperaOuvir(true))
                throw new Exception("O Gerenciador Web não abriu a porta " + Porta);
        }

        /// <summary>Espera (até 60 s) a porta passar a ouvir ou deixar de ouvir.</summary>
        public bool EsperaOuvir(bool ouvindo)
        {
            // A successful connect counts as listening and a SocketException as not. When the
            // outcome is not the wanted one, the loop sleeps 500 ms and retries until the 60 s
            // limit, then returns false.
            for (DateTime limite = DateTime.Now.AddSeconds(60); DateTime.Now < limite; Thread.Sleep(500))
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Porta))
                    {
                    }
                    if (ouvindo)
                        return true;
                }
                catch (SocketException)
                {
                    if (!ouvindo)
                        return true;
                }
            }
            return false;
        }

        public string Pede(params string[] pedido)
        {
            // pedido[0] names the request, so an empty array throws here. Estado requests get 2 s
            // because no reply is expected; every other request gets 10 s.
            return Balanca.ClienteGerenciadorWeb.Envia("127.0.0.1", Porta, pedido, pedido[0] == "estado" ? 2000 : 10000);
        }

        public void Dispose()
        {
            LojasController.Instancia.Encerra();
            FuncionalidadesSistemaNegocio.Permite(FuncionalidadesSistemaEnum.IoT, false);
        }
    }
}
