/*
 * Declares a delegate type for callbacks that receive a log text.
 */
namespace HomeMedia_Main.logging
{
    public delegate void UpdateLogBoxNotifier(string log);
}
