/*
 * Holds one GL summary row with its code, name, facility and figures. Every amount, including
 * totals, budget, purchases, tax and the Sac amounts, is stored as a string, so no arithmetic
 * happens on them here.
 */
namespace Procure.Models
{
    public class GLSumItemViewModel : BaseGLBudgetModel
    {
        public GLSumItemViewModel()
        { }

        public string Code { get; set; }
        public string Name { get; set; }
        public string Total { get; set; }
        public string BudgetThisPeriod { get; set; }
        public string PurchasesThisPeriod { get; set; }
        public string Facility { get; set; }
        
        public string ItemAmt { get; set; }
        public string Tax { get; set; }
        public string SacAmt { get; set; }
        public string SacTax { get; set; }
    }
}
