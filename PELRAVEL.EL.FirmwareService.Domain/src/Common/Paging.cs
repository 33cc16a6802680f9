/*
 * Page request settings that default to the first page of 50 items.
 */
namespace PELRAVEL.EL.FirmwareService.Domain.Common
{
    public class Paging
    {
        public int PageSize { get; set; } = 50;
        public int PageNumber { get; set; } = 1;
    }
}
