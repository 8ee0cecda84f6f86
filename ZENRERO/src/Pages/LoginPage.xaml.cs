using System;
using System.ComponentModel;
using ZENRERO.Controls;
using ZENRERO.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRERO.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : BasePage
    {
        public LoginPage ()
        {
			NavigationPage.SetHasNavigationBar(this, false);
            

            InitializeComponent();

            // The background image starts fully transparent and stays hidden until FadeImage
            // raises its opacity.
            bkgImage.Opacity = 0;
        }

        protected override void OnBindingContextChanged()
        {
            // Removing the handler before adding it keeps a single subscription when the same
            // model is bound again, so each change is handled only once.
            base.OnBindingContextChanged();

            (BindingContext as ZENRERO.ViewModels.LoginPageModel).PropertyChanged -= Handle_PropertyChanged;
            (BindingContext as ZENRERO.ViewModels.LoginPageModel).PropertyChanged += Handle_PropertyChanged;
        }

        void Handle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FocusNext")
            {
                // The email box gets focus first and the password box right after, so focus ends
                // on the password box.
                tbemail.Focus();
                tbpassword.Focus();
            }

            if (e.PropertyName == "IsVisibleLogin")
            {
                // The fade runs only when login becomes hidden, not when it is shown.
                if (BindingContext is ZENRERO.ViewModels.LoginPageModel && !(BindingContext as ZENRERO.ViewModels.LoginPageModel).IsVisibleLogin)
                {
                    FadeImage();
                }
            }
            
        }

        async void FadeImage()
        {
            // The image fades from 0 to full opacity over 2000 milliseconds, and callers return
            // without waiting.
            await bkgImage.FadeTo(1, 2000);

        }
	}
}
