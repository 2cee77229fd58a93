/*
 * Carries no data; raising the event is the whole signal that a frame failed its ETX or checksum
 * test.
 */
using System;

namespace Alnolor.MGV6.Negocio.GerenciadorWeb
{
    public class ErroCheckSumEventArgs : EventArgs
    {
    }
}
