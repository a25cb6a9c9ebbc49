/*
 * Carries a success flag and an untyped result to event handlers; both are set only through the
 * constructor.
 */
using System;

namespace TerminalManager.Helpers
{
    public class SqlQueryBatchEventArgs : EventArgs
    {
        public bool IsSuccess { get; private set; }
        public object Result { get; private set; }

        public SqlQueryBatchEventArgs(bool isSuccess, object result)
        {
            this.IsSuccess = isSuccess;
            this.Result = result;
        }
    }
}
