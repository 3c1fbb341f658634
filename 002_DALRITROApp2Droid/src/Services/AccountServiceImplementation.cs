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
		const string Password = "ENCRYPTION_KEY_PLACEHOLDER";

		public void SetAccount(string userName, string password)
        {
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
	        return string.IsNullOrWhiteSpace(secret) ? null : (AccountObject) JsonConvert.DeserializeObject(Crypto.Decrypt(secret, Password), typeof(AccountObject), _settings);
        }
    }
}
