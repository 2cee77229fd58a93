// Stands in for a scale (balança). "Balanca.exe <servidor> <porta> <pedido> [args]" sends one request to the
// Gerenciador Web and prints the answer (see ClienteGerenciadorWeb.Envia for the requests).
// "Balanca.exe servidor <porta> <pasta>" acts as a TCP scale of 008 Controle (see ServidorBalanca).
// "Balanca.exe gerenciador <pty> <pasta>" acts as the serial network manager of 008 Controle (see ServidorGerenciador).
using System;

namespace Balanca
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "servidor")
            {
                ServidorBalanca.Executa(int.Parse(args[1]), args[2]);
                return 0;
            }
            if (args.Length == 3 && args[0] == "gerenciador")
            {
                ServidorGerenciador.Executa(args[1], args[2]);
                return 0;
            }
            if (args.Length < 3)
            {
                Console.Error.WriteLine("uso: Balanca.exe <servidor> <porta> <pedido> [argumentos]");
                return 2;
            }
            string[] pedido = new string[args.Length - 2];
            Array.Copy(args, 2, pedido, 0, pedido.Length);
            Console.WriteLine(ClienteGerenciadorWeb.Envia(args[0], int.Parse(args[1]), pedido, pedido[0] == "estado" ? 3000 : 10000));
            return 0;
        }
    }
}
