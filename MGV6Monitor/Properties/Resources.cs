/*
 * Builds each of the monitor's images and icons on demand as a flat rectangle of one colour, so no
 * image file is read. Every property read makes a new Bitmap through Quadro, and the two icons
 * also wrap a new icon handle, so each read gives the caller a fresh object.
 */
using System.Drawing;

namespace MGV6Monitor.Properties
{
    /// <summary>
    /// Imagens e ícones do monitor: marcadores lisos de uma cor, desenhados aqui.
    /// </summary>
    internal static class Resources
    {
        private static Bitmap Quadro(Color cor, int largura, int altura)
        {
            // The Bitmap goes back to the caller, so only the Graphics drawn into it is disposed
            // here.
            Bitmap imagem = new Bitmap(largura, altura);
            using (Graphics g = Graphics.FromImage(imagem))
                g.Clear(cor);
            return imagem;
        }

        internal static Bitmap action_log
        {
            get { return Quadro(Color.SteelBlue, 16, 16); }
        }

        internal static Bitmap stop_16_h
        {
            get { return Quadro(Color.DarkRed, 16, 16); }
        }

        internal static Bitmap titulo_monitor
        {
            get { return Quadro(Color.FromArgb(40, 40, 40), 8, 8); }
        }

        internal static Icon warn
        {
            get { return Icon.FromHandle(Quadro(Color.Red, 16, 16).GetHicon()); }
        }

        internal static Icon Icon
        {
            get { return Icon.FromHandle(Quadro(Color.SteelBlue, 16, 16).GetHicon()); }
        }
    }
}
