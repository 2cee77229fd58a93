/*
 * Checks that Msc.Compress followed by Msc.UCMP2408 gives back the exact input for repeated text,
 * random bytes, a 3-byte input and a 4 MiB random buffer. It also checks that a compressed block
 * cut short by one byte is rejected with InvalidDataException. Every round trip goes through
 * IdaEVolta, which gives the compressor only 64 bytes more than the input.
 */
using System;
using System.IO;
using System.Text;
using Msc1302;
using Xunit;

namespace Backend.Tests.Part001
{
    public class MscTests
    {
        private static byte[] IdaEVolta(byte[] entrada)
        {
            Msc msc = new Msc();
            // The 64 spare bytes have to hold incompressible input too. For example, 600 random
            // bytes get a 664-byte buffer.
            byte[] comprimido = new byte[entrada.Length + 64];
            ulong tamanho = msc.Compress(entrada, (ulong)entrada.Length, comprimido);
            byte[] saida = new byte[entrada.Length + 64];
            // Only the first tamanho bytes are passed in, so the unused tail of the buffer is
            // never decoded.
            ulong tamanhoSaida = msc.UCMP2408(comprimido, tamanho, saida);
            Assert.Equal((ulong)entrada.Length, tamanhoSaida);
            byte[] resultado = new byte[tamanhoSaida];
            // The output buffer is larger than the result, so only the first tamanhoSaida bytes
            // are copied out.
            Array.Copy(saida, resultado, (int)tamanhoSaida);
            return resultado;
        }

        [Fact]
        public void CompressaoEDescompressaoDevolvemAEntrada()
        {
            // This is 40 copies of a 23-character record, 920 bytes of highly repetitive text.
            byte[] texto = Encoding.ASCII.GetBytes(string.Concat(System.Linq.Enumerable.Repeat("{\"peso\":1250,\"item\":42}", 40)));
            Assert.Equal(texto, IdaEVolta(texto));

            byte[] aleatorio = new byte[600];
            new Random(7).NextBytes(aleatorio);
            Assert.Equal(aleatorio, IdaEVolta(aleatorio));

            byte[] curto = Encoding.ASCII.GetBytes("abc");
            Assert.Equal(curto, IdaEVolta(curto));

            // 4 << 20 is 4,194,304 bytes.
            byte[] grande = new byte[4 << 20];
            new Random(7).NextBytes(grande);
            Assert.Equal(grande, IdaEVolta(grande));
        }

        [Fact]
        public void BlocoTruncadoEhRecusado()
        {
            byte[] texto = Encoding.ASCII.GetBytes(string.Concat(System.Linq.Enumerable.Repeat("abcdefgh", 100)));
            byte[] comprimido = new byte[texto.Length + 64];
            ulong tamanho = new Msc().Compress(texto, (ulong)texto.Length, comprimido);
            // Dropping the last byte (tamanho - 1) makes the block incomplete. The output buffer
            // is ten times the input so that a lack of output space cannot be the cause of the
            // exception.
            Assert.Throws<InvalidDataException>(() => new Msc().UCMP2408(comprimido, tamanho - 1, new byte[texto.Length * 10]));
        }
    }
}
