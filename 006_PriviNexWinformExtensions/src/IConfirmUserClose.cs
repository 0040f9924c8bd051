/*
 * Declares one parameterless boolean check, ConfirmUserClose, for implementers to answer.
 */
namespace PriviNex.WinformExtensions
{
    public interface IConfirmUserClose
    {
        bool ConfirmUserClose();
    }
}
