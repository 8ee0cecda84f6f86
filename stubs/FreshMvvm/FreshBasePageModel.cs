// Stand-in for FreshMvvm's FreshBasePageModel: the page model base the app's view models derive from.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace FreshMvvm
{
    public class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public IPageModelCoreMethods CoreMethods { get; set; }

        public Page CurrentPage { get; set; }

        public FreshBasePageModel PreviousPageModel { get; set; }

        // Called with the data given to the push, before the page model becomes the page's BindingContext.
        public virtual void Init(object initData)
        {
        }

        // Called with the data a page model returns when it pops back to this one.
        public virtual void ReverseInit(object returnedData)
        {
        }

        protected virtual void ViewIsAppearing(object sender, EventArgs e)
        {
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void WireEvents(Page page)
        {
            page.Appearing += (sender, e) => ViewIsAppearing(sender, e);
        }
    }
}
