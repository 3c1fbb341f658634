/*
 * Event data holding a user name and a password.
 */
using System;
using Xamarin.Forms;

namespace DALRITRO.App2.Views
{
    public class SaveAccountEventArgs: EventArgs
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
