/*
 * Process-wide startup flag Assistenza, which is false until some code sets it.
 */
namespace GalmeTor.PelmeVik.Utils
{
    public static class ModalitaAvvio
    {
        public static bool Assistenza;
    }
}
