using System;

namespace ICSharpCode.SharpZipLib.Core
{
    /// <summary>
    /// Event arguments for scanning failures.
    /// </summary>
    public class ScanFailureEventArgs : EventArgs
    {
        /// <summary>
        /// Initialise a new instance of <see cref="ScanFailureEventArgs"></see>
        /// </summary>
        /// <param name="name">The name to apply.</param>
        /// <param name="e">The exception to use.</param>
        public ScanFailureEventArgs(string name, Exception e)
        {
            // Name and exception are fixed once built; only ContinueRunning can change afterwards.
            name_              = name;
            exception_         = e;
            // Defaults to true, so scanning goes on after a failure unless a handler sets it to
            // false.
            continueRunning_   = true;
        }

        /// <summary>
        /// The applicable name.
        /// </summary>
        public string Name
        {
            get { return name_; }
        }

        /// <summary>
        /// The applicable exception.
        /// </summary>
        public Exception Exception
        {
            get { return exception_; }
        }

        /// <summary>
        /// Get / set a value indicating wether scanning should continue.
        /// </summary>
        public bool ContinueRunning
        {
            get { return continueRunning_; }
            // Writable so an event handler can decide whether the scan goes on.
            set { continueRunning_ = value; }
        }

        #region Instance Fields
        private string name_;
        private Exception exception_;
        private bool continueRunning_;
        #endregion
    }
}
