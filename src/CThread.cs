using System;
using System.Web;
using System.Threading;
using System.Web.SessionState;
using System.Diagnostics;
using System.Security.Principal;

namespace Sollevex {
    public class CThread {

        public enum ThreadState {
            None, Running, Stoped
        }

        public delegate void ThreadCallBack(CThread Sender);

        public Exception StandardError;
        public HttpContext Contexts;
        public Thread MainThread;
        public HttpSessionState Sessions;
        public WindowsIdentity Identity;
        public object Argument; // Data đi kèm 

        private event ThreadCallBack MainCallBack;

        public CThread(string Name, ThreadCallBack CallBack) {
            // Needs a live request: HttpContext.Current is null off a request thread, and the
            // Session access would then throw.
            this.Contexts = HttpContext.Current;
            this.Sessions = HttpContext.Current.Session;
            this.Identity = WindowsIdentity.GetCurrent();
            this.MainCallBack = CallBack;
            this.MainThread = new Thread(Start);
            this.MainThread.Name = Name;
            // The constructor starts the thread itself, so every field assigned above is set
            // before Start can read it.
            this.MainThread.Start();
        }

        public void Start() {
            // The token is copied into a new identity so the worker thread impersonates the
            // caller's account instead of running as the process identity.
            // An exception from the callback is kept in StandardError instead of ending the process.
            using (WindowsIdentity win = new WindowsIdentity(this.Identity.Token))
            using (win.Impersonate()) {
                try {
                    if (this.MainCallBack != null) this.MainCallBack.Invoke(this);
                } catch (Exception Error) {
                    this.StandardError = Error;
                }
            }
        }
        

        public static void Sleep(int Milliseconds) {
            Thread.Sleep(Milliseconds);
        }

    }
}
