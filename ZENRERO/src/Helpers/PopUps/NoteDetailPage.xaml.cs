/*
 * Shows a note's subject and content in a popup, filling each label only when that field is
 * non-empty, and closes when tapped.
 */
using LabelHtml.Forms.Plugin.Abstractions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using ZENRERO.Models.DataObjects;

namespace ZENRERO.Helpers.PopUps
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NoteDetailPage : PopupPage
	{
		/// <summary>
		/// Must be non-null, because OnAppearing reads it without a check.
		/// </summary>
		Note _note;
		public NoteDetailPage(Note note)
		{
			_note = note;
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// A null or empty field leaves its label untouched.
			if (!string.IsNullOrEmpty(_note.Subject))
			{
				this.subject.Text = _note.Subject.Trim();
				this.subject.IsVisible = true;
			}

			if (!string.IsNullOrEmpty(_note.Content))
			{
				this.detail.Text = _note.Content.Trim();
				this.detail.IsVisible = true;
			}
		}

		async void Handle_Tapped(object sender, System.EventArgs e)
		{
            // Pops the topmost popup, with animation.
            await PopupNavigation.Instance.PopAsync(true);
        }
	}
}
