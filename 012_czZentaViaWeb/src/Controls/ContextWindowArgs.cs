/*
 * Event data for a context window click: a handler sets Success to start the close or callback
 * path, and SuccessData becomes the callback argument.
 */
using System;
using System.Web;

namespace cz.ZentaVia.Web.Controls
{
    public class ContextWindowArgs : EventArgs
    {
        private bool _success;
        private object _successData;

        public bool Success
        {
            get { return _success; }
            set { _success = value; }
        }


        public object SuccessData
        {
            get { return _successData; }
            set { _successData = value; }
        }
    }
}
