/*
 * Sequencer states; later members compare greater, which callers rely on.
 */
namespace FenlaDor.SequencerPlugin
{
    public enum Mode
    {
        Waiting,
        Running,
        Paused,
        Stopped,
        Finished,
        Resetting
    }
}
