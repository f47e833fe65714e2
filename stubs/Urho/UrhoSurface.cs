// Plain stand-in for Urho.Extensions.Wpf (see Urho.cs): a WPF control that hosts an
// application, starts it and ticks its updates from the dispatcher; it draws nothing.
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Urho.Extensions.Wpf
{
    public class UrhoSurface : ContentControl
    {
        private DispatcherTimer _timer;

        public Task<TApplication> Show<TApplication>(ApplicationOptions options) where TApplication : Application
        {
            var app = (TApplication)Activator.CreateInstance(typeof(TApplication), options);
            app.RunStart();
            var last = DateTime.Now;
            _timer = new DispatcherTimer(TimeSpan.FromMilliseconds(16), DispatcherPriority.Render, (s, e) =>
            {
                var now = DateTime.Now;
                app.RunUpdate((float)(now - last).TotalSeconds);
                last = now;
            }, Dispatcher);
            return Task.FromResult(app);
        }
    }
}
