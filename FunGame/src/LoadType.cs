/*
 * Tells which storage operation is running: loading, reading or writing.
 */
namespace FunGame
{
    public enum LoadType { Loading, Reading, Writing }
}
