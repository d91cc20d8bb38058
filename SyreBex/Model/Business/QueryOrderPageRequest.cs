/*
 * Carries only the command name, fixed as "queryOrderPage" by its initializer.
 */
namespace SyreBex.Model.Business
{
    public class QueryOrderPageRequest
    {
        public string cmd = "queryOrderPage";       
    }
}
