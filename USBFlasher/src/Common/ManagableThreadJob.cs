using System;
using System.Threading;
using System.Windows.Threading;

namespace Common
{
    /// <summary>
    /// Runs JobProc on a thread of its own and reports its end through OnFinish.
    /// </summary>
    public abstract class ManagableThreadJob
    {
        public delegate void OnFinishProc(ManagableThreadJob Job);

        private volatile ManageableThreadJobState __State = ManageableThreadJobState.mtjNotStarted;
        private volatile bool __IsStopping;
        private volatile Dispatcher __WPFSyncronizationDispatcher;

        public event OnFinishProc OnFinish;

        protected abstract void JobProc(object Context);

        public void Start(object Context)
        {
            __State = ManageableThreadJobState.mtjRunning;
            new Thread(Run).Start(Context);
        }

        /// <summary>
        /// Allowed only for a class marked [ManageableJobStopable]; JobProc sees it as IsStopping.
        /// </summary>
        public void Stop()
        {
            if (!Attribute.IsDefined(GetType(), typeof(ManageableJobStopableAttribute)))
                throw new InvalidOperationException(GetType().Name + " is not marked ManageableJobStopable and cannot be stopped.");

            __IsStopping = true;
        }

        private void Run(object Context)
        {
            JobProc(Context);

            __State = ManageableThreadJobState.mtjFinished;

            OnFinishProc onFinish = OnFinish;
            if (onFinish == null)
                return;

            // Handlers that touch WPF objects run on the dispatcher's thread when one is set.
            Dispatcher dispatcher = __WPFSyncronizationDispatcher;
            if (dispatcher != null)
                dispatcher.BeginInvoke(onFinish, this);
            else
                onFinish(this);
        }

        public ManageableThreadJobState State
        {
            get
            {
                return __State;
            }
        }

        protected bool IsStopping
        {
            get
            {
                return __IsStopping;
            }
        }

        public Dispatcher WPFSyncronizationDispatcher
        {
            get
            {
                return __WPFSyncronizationDispatcher;
            }
            set
            {
                __WPFSyncronizationDispatcher = value;
            }
        }
    }
}
