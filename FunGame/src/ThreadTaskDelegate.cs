/*
 * Describes a callback that takes no parameters and returns no value.
 */
namespace FunGame
{
    public delegate void ThreadTaskDelegate();
}
