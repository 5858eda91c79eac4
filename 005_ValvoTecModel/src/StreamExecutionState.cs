/*
 * Stream run states with implicit values, Stopped 0 to Paused 3.
 */
namespace ValvoTec.Model
{
    public enum StreamExecutionState
    {
        Stopped,
        Killed,
        Running,
        Paused
    }
}
