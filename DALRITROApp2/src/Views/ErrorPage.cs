/*
 * Builds a fixed error screen in Swedish with a retry button. The click handler awaits the modal
 * pop before it raises OperationCompeleted, so a subscriber's reload runs with this page already
 * off the stack.
 */
using System;
using Xamarin.Forms;

namespace DALRITRO.App2.Views
{
    /// <summary>
    /// Shown modally when the site can't be reached; its button closes it and raises
    /// OperationCompeleted so the page is loaded again.
    /// </summary>
    public class ErrorPage : ContentPage
    {
        public event EventHandler OperationCompeleted;

        public ErrorPage()
        {
            var retryButton = new Button { Text = "Försök igen" };
            retryButton.Clicked += RetryButton_Clicked;

            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20),
                Children =
                {
                    new Label { Text = "Det går inte att nå sidan.", FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center },
                    new Label { Text = "Kontrollera din internetanslutning och försök igen.", HorizontalOptions = LayoutOptions.Center },
                    retryButton
                }
            };
        }

        async void RetryButton_Clicked(object sender, EventArgs e)
        {
            // If the pop throws, the event is never raised, and the exception leaves this async
            // void handler without reaching a caller.
            await Navigation.PopModalAsync();
            OperationCompeleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
