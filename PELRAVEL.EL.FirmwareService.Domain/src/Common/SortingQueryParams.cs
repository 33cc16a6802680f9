/*
 * Holds the sort key for a query as free text.
 */
namespace PELRAVEL.EL.FirmwareService.Domain.Common
{
    public class SortingQueryParams
    {
        public string SortBy { get; set; }
    }
}
