/*
 * Constants shared by the controller: field widths, format strings and time limits in
 * milliseconds. MessageController uses TAM_OPCODE to set the opcode width.
 */
namespace GerenciadorWeb.Controller
{
    #region
    struct CONSTANTES
    {
        public const string CHAVE_CRIPTO = "";

        public const int TAM_NCARGA = 4;
        public const int TAM_NCARGA_PRIX5 = 2;
        public const int TAM_NBAL = 2;
        public const int TAM_OPCODE = 2;


        /// <summary>
        /// Caracter nulo.
        /// </summary>
        public const string NULO = "\0";

        /// <summary>
        /// Pads a number to two digits, so 5 becomes "05". FORMATO_TEMPO pads to three digits, so 7
        /// becomes "007".
        /// </summary>
        public const string FORMATO_BALANCA = "{0:00}";
        public const string FORMATO_TEMPO = "{0:000}";
        public const int TEMPO_PING_BALANCAS = 30000;
        public const int TIMEOUT_DESCONECTAR_BALANCAS = 240000;//4 MINUTOS...
        public const int TIMEOUT_VERIFICAR_CX_FECHADAS = 60000;//60 segundos para verificar conexões fechadas...

        public const string DATA_VALIDADE_ZERO = "00/00/00";
        public const byte BALANCA_ESTADO_LOGIN = 48;
        public const byte BALANCA_ESTADO_LOGOFF = 49;
    }
    #endregion
}
