/*
 * SortByDate is zero, so sorting defaults to date.
 */
namespace ValvoTec.Core.Enums
{
    public enum SortType
    {
        SortByDate,
        SortByName
    }
}
