/*
 * Normal is zero and Inverted one, so a default means Normal.
 */
namespace ValvoTec.Core.Enums
{
    public enum ConverterParameterEnum
    {
        Normal,
        Inverted
    }
}
