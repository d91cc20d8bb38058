namespace SyreBex.Model.Base
{
    /// <summary>
    /// Plain fields, carrying an error number together with a scenario id.
    /// </summary>
    public class BaseResult
    {
        public int errorNo;

        public string scenarioId;
    }
}
