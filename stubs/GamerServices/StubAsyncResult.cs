// Stand-in for the IAsyncResult that XNA 3.1's Guide and NetworkSession Begin* calls return (see README
// "Stand-ins"). The operation runs and its callback is called on a later GamerServicesComponent update,
// never inside the Begin* call.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    internal sealed class StubAsyncResult : IAsyncResult
    {
        readonly Func<object> operation;
        readonly AsyncCallback callback;
        readonly ManualResetEvent done = new ManualResetEvent(false);
        object result;
        Exception error;

        internal StubAsyncResult(Func<object> operation, AsyncCallback callback, object state)
        {
            this.operation = operation;
            this.callback = callback;
            AsyncState = state;
            GamerServicesComponent.Post(Complete);
        }

        public object AsyncState { get; }
        public WaitHandle AsyncWaitHandle { get { return done; } }
        public bool CompletedSynchronously { get { return false; } }
        public bool IsCompleted { get; private set; }

        void Complete()
        {
            try { result = operation(); }
            catch (Exception e) { error = e; }
            IsCompleted = true;
            done.Set();
            callback?.Invoke(this);
        }

        /// <summary>What an End* call gives: the operation's result, or its exception thrown again.</summary>
        internal static object End(IAsyncResult asyncResult)
        {
            StubAsyncResult r = (StubAsyncResult)asyncResult;
            if (r.error != null)
                throw r.error;
            return r.result;
        }
    }
}
