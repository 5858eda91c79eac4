/*
 * Contract for stored models: a read-only long Id, which AlarmLog implements.
 */
namespace ValvoTec.Model
{
    public interface IPersistenceModel
    {
        long Id { get; }
    }
}
