/*
 * Declares how a user name and password are saved and read back as an AccountObject.
 */
namespace DALRITRO.App2.Services
{
    public interface IAccountService
    {
        void SetAccount(string userName, string password);

        AccountObject GetAccount();
    }

    public class AccountObject
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
