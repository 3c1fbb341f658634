/*
 * Stores one user name and password pair as camel-cased JSON, encrypted into Settings.AppSecret,
 * and reads it back. The same key is used for both directions: it is generated once and kept in
 * Settings.
 */
using System;
using System.Security.Cryptography;
using Xamarin.Forms;
using DALRITRO.App2.Droid.Services;
using DALRITRO.App2.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using DALRITRO.App2.Helpers;

[assembly: Dependency(typeof(AccountServiceImplementation))]
namespace DALRITRO.App2.Droid.Services
{
	public class AccountServiceImplementation : IAccountService
	{
		readonly JsonSerializerSettings _settings = new JsonSerializerSettings
		{
			ContractResolver = new CamelCasePropertyNamesContractResolver()
		};
		/// <summary>
		/// On first use this makes 32 random bytes and Base64-encodes them (44 characters), then
		/// stores the result; later calls reuse the stored value.
		/// </summary>
		static string Password => Settings.AppSecretPassword ?? (Settings.AppSecretPassword = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)));

		public void SetAccount(string userName, string password)
        {
	        // A blank name or password leaves any stored secret unchanged.
	        if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(password))
		        return;
			Settings.AppSecret = Crypto.Encrypt(JsonConvert.SerializeObject(new AccountObject
                {
                    UserName = userName,
                    Password = password
				}, _settings), Password);
        }

        public AccountObject GetAccount()
        {
	        var secret = Settings.AppSecret;
	        // Returns null when nothing is stored.
	        return string.IsNullOrWhiteSpace(secret) ? null : JsonConvert.DeserializeObject<AccountObject>(Crypto.Decrypt(secret, Password), _settings);
        }
    }
}
