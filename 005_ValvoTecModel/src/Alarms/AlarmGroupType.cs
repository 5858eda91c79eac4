/*
 * Alarm categories, numbered from Abnormality 0 to AIAnalysis 5.
 */
namespace ValvoTec.Model.Alarms
{
    public enum AlarmGroupType
    {
        Abnormality = 0,
        Detection = 1,
        Face = 2,
        LPR = 3,
        Movement = 4,
        AIAnalysis = 5
    }
}
