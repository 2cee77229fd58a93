/*
 * Byte layouts onto which decrypted scale messages are mapped. Pack = 1 together with fixed-size
 * arrays means each struct's size is the plain sum of its fields, with no padding. The field order
 * must therefore match the byte order the scale sends. The weighing structs nest rather than
 * extend. The version struct wraps the lot struct, which wraps the weighing, which wraps the
 * transaction. Each wrapper sits at offset 0 of its container.
 */
using System.Runtime.InteropServices;

namespace Alnolor.MGV6.Negocio.GerenciadorWeb.Estrutura
{
    /// <summary>
    /// Estruturas binárias que as balanças enviam (campos de texto ASCII de tamanho fixo, completados com NUL ou zeros).
    /// </summary>
    public class EstruturasGW
    {
        /// <summary>
        /// 10 + 32 + 2 = 44 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct InfoLogin
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] Operador;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Senha;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Balanca;
        }

        /// <summary>
        /// 1 + 10 + 2 = 13 bytes; Situacao is a raw byte, not ASCII text.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct InfoEstadoBal
        {
            public byte Situacao;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] Operador;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Balanca;
        }

        /// <summary>Peso e tara em gramas, preço e total em centavos, data "yyyyMMddHHmmss", validade "yyyyMMdd" (zeros: sem).</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct InfoTransacao
        {
            /// <summary>
            /// All fields together take 2+10+6+25+7+7+7+6+4+7+14+8 = 103 bytes, and
            /// GerenciadorWebNegocio.Salva reads every one of them as ASCII text.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Balanca;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] Operador;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Item;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
            public byte[] Descritivo;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public byte[] Peso;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public byte[] Preco;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public byte[] Total;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Tara;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Quantidade;
            /// <summary>
            /// Becomes CodigoDaTransacao in GerenciadorWebNegocio.Salva, so it must hold only
            /// digits.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public byte[] Sequencial;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] DataHora;
            /// <summary>
            /// A value of all zeros or all NULs is saved as no expiry date.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Validade;
        }

        /// <summary>
        /// Same 103 bytes as InfoTransacao; it only adds a level of nesting.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct InfoPesagemBalanca
        {
            public InfoTransacao InfoTransacao;
        }

        /// <summary>
        /// 103 transaction bytes followed by 10 lot bytes, 113 in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct InfoPesagemBalancaComLote
        {
            public InfoPesagemBalanca InfoPesagemBalanca;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] Lote;
        }

        /// <summary>
        /// Also 113 bytes; Trata_PesagemRealizada maps pesagem messages through this type and then
        /// unwraps it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct InfoPesagemBalancaVersao201501
        {
            public InfoPesagemBalancaComLote InfoPesagemBalancaComLote;
        }
    }
}
