// What the Xamarin.Forms build generates from Fb2Page.xaml: the x:Name fields and InitializeComponent.
namespace com.jalletix.prog
{
    public partial class Fb2Page : global::Xamarin.Forms.ContentPage
    {
        private global::Xamarin.Forms.Grid bodyGaride;
        private global::Xamarin.Forms.Slider slider;
        private global::com.jalletix.prog.MyLabel contentStr;

        private void InitializeComponent()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(Fb2Page));
            bodyGaride = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "bodyGaride");
            slider = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Slider>(this, "slider");
            contentStr = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::com.jalletix.prog.MyLabel>(this, "contentStr");
        }
    }
}
