/*
 * Declares a BindableBase subclass that adds no members or state.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.Model
{
    public class ProblemPictureModel : BindableBase
    {

    }
}
