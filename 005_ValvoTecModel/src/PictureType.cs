/// <summary>
/// Picture kinds, declared outside any namespace, so they sit in the global namespace.
/// </summary>
public enum PictureType
{
    EventPicture = 0,
    DetectedObject = 1,
    RegisteredFace = 2,
    DB = 3,
    Face = 4,
    Human = 5,
}
