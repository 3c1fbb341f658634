// Stand-in for TinyAccountManager: accounts are kept in accounts.json in the app data folder.
using System.Collections.Generic;
using System.Threading.Tasks;
using Stubs;
using TinyAccountManager.Abstraction;

namespace TinyAccountManager.Abstraction
{
    public class Account
    {
        public string ServiceId { get; set; }
        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }

    public interface IAccountManager
    {
        Task Save(Account account);
        Task<Account> Get(string serviceId);
        Task<bool> Exists(string serviceId);
        Task Remove(string serviceId);
    }

    public static class AccountManager
    {
        public static IAccountManager Current { get; set; }
    }
}

namespace TinyAccountManager.Droid
{
    public class AccountManager : IAccountManager
    {
        const string FileName = "accounts.json";

        public static void Initialize()
        {
            Abstraction.AccountManager.Current = new AccountManager();
        }

        static Dictionary<string, Account> Load() => AppData.Load<Dictionary<string, Account>>(FileName);

        public Task Save(Account account)
        {
            var accounts = Load();
            accounts[account.ServiceId] = account;
            AppData.Save(FileName, accounts);
            return Task.CompletedTask;
        }

        public Task<Account> Get(string serviceId) => Task.FromResult(Load().GetValueOrDefault(serviceId));

        public Task<bool> Exists(string serviceId) => Task.FromResult(Load().ContainsKey(serviceId));

        public Task Remove(string serviceId)
        {
            var accounts = Load();
            accounts.Remove(serviceId);
            AppData.Save(FileName, accounts);
            return Task.CompletedTask;
        }
    }
}
