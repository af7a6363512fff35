/*
 * Carries one recurring cart's ID, name and shared flag, together with a ResultList of its detail
 * lines.
 */
namespace Procure.Models
{
    public class RecurringCartDetailsResult
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public bool Shared { get; set; }
        public ResultList<RecurringCartDetailsLiteViewModel> Items { get; set; }
    }
}
