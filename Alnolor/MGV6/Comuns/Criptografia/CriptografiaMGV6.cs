using System.Text;
using Alnolor.Componentes;

namespace Alnolor.MGV6.Comuns.Criptografia
{
    /// <summary>
    /// Cifra dos dados de operador entre balança e Gerenciador Web: cada byte (um por caractere) com XOR de uma chave fixa
    /// e da posição, em hexadecimal maiúsculo (dois caracteres por byte).
    /// </summary>
    public static class CriptografiaMGV6
    {
        private static readonly byte[] Chave = Encoding.ASCII.GetBytes("ALNOLOR-MGV6");

        private static byte Mascara(int posicao)
        {
            return (byte)(Chave[posicao % Chave.Length] ^ (posicao & 0xFF));
        }

        public static string ColocaCriptografiaOperador(string texto)
        {
            StringBuilder cifrado = new StringBuilder(texto.Length * 2);
            for (int i = 0; i < texto.Length; i++)
                cifrado.Append(((byte)((byte)texto[i] ^ Mascara(i))).ToString("X2"));
            return cifrado.ToString();
        }

        public static byte[] RetiraCriptografiaOperadorByteArray(string cifrado)
        {
            byte[] bytes = new byte[cifrado.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)(System.Convert.ToByte(cifrado.Substring(i * 2, 2), 16) ^ Mascara(i));
            return bytes;
        }

        public static string RetiraCriptografiaOperador(string cifrado)
        {
            return Metodos.ConvertByteListToString(RetiraCriptografiaOperadorByteArray(cifrado));
        }
    }
}
