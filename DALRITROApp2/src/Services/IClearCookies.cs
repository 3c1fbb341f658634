/*
 * Declares one parameterless call, ClearAllCookies, with no return value.
 */
namespace DALRITRO.App2.Services
{
    public interface IClearCookies
    {
        void ClearAllCookies();
    }
}
