/*
 * Session control contract: a setup step and a check on whether the user may close it.
 */
namespace PriviNex.WinformExtensions
{
    public interface ISessionControl
    {
    	void Initialize();
    	bool ConfirmUserClose();
    }
}
