/*
 * Declares one call that returns the app's version name as a string.
 */
namespace DALRITRO.App2.Services
{
    public interface IAppVersionService
    {
        string GetAppVersionName();
    }
}
