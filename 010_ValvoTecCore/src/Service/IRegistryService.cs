/*
 * Declares a single lookup returning an untyped object for a named value.
 */
namespace ValvoTec.Core.Service
{
    public interface IRegistryService
    {
        object GetHKLMValue(string value);
    }
}
