/*
 * Failed is zero, so a default result reads as failure, not Success (2).
 */
namespace ValvoTec.Core.Enums
{
    public enum ProcessFiringResult
    {
        Failed,
        AlreadyRunning,
        Success,
        IncorrectParameters,
        NullInput,
        NonExistentProcess,
        Stopped
    }
}
