/// <summary>
/// Operation codes numbered 0 to 6 for visualization, stream choice and activation.
/// </summary>
public enum OperationType
{
    StartVisualization=0,
    StopVisualization=1,
    ChangeStreamToMain=2,
    ChangeStreamToExtra=3,
    ChangeStreamToAuto=4,
    Activate=5,
    Deactivate=6,
}
