/*
 * Describes a callback that receives the integer id of a finished task.
 */
namespace FunGame
{
    public delegate void TaskFinishedDelegate(int taskId);

}
