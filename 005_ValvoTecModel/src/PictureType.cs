/// <summary>
/// Kinds of picture attached to detection results.
/// </summary>
public enum PictureType
{
    Global = 0,
    DetectedObject = 1,
    Candidate = 2,
    DB = 3,
    Face = 4,
    Human = 5,
}
