// Stand-in for WPF's Dispatcher (WindowsBase), whose Mono build does not run work under a
// Windows Forms message loop. It holds only what the program calls: CurrentDispatcher and
// BeginInvoke, which runs the work on the thread that took CurrentDispatcher, through that
// thread's Windows Forms message loop.
namespace System.Windows.Threading
{
    using System.Threading;
    using System.Windows.Forms;

    public sealed class Dispatcher
    {
        [ThreadStatic]
        private static Dispatcher currentDispatcher;

        private readonly SynchronizationContext synchronizationContext = new WindowsFormsSynchronizationContext();

        private Dispatcher()
        {
        }

        public static Dispatcher CurrentDispatcher
        {
            get
            {
                return currentDispatcher ?? (currentDispatcher = new Dispatcher());
            }
        }

        public void BeginInvoke(Delegate method, params object[] args)
        {
            this.synchronizationContext.Post(state => method.DynamicInvoke(args), null);
        }
    }
}
