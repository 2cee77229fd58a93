/*
 * Two static buffer sizes that stay 0 until something assigns them.
 */
namespace Alnolor.MGV6.Comuns
{
    public static class StaticSettings
    {
        public static int MAX_BUFFER_ENCRYPTION_SIZE { get; set; }

        public static int MAX_BUFFER_COMMUNICATION_SIZE { get; set; }
    }
}
