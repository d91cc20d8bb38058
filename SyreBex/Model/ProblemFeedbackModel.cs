/*
 * Carries a feedback status number and an id string as plain auto-properties.
 */
using SyreBex.Common.Mvvm;
using System.Windows;

namespace SyreBex.Model
{
    public class ProblemFeedbackModel : BindableBase
    {
        public int status { get; set; }
        public string id { get; set; }
    }
}
