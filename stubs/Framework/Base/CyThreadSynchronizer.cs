// Stand-in for the maker's framework: moves calls from worker threads onto a control's UI thread.
using System;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
    public class CyThreadSynchronizer
    {
        private readonly Control m_control;

        public CyThreadSynchronizer(Control control)
        {
            m_control = control;
        }

        /// <summary>True on any thread other than the one that owns the control.</summary>
        public bool InvokeRequired { get { return m_control.InvokeRequired; } }

        /// <summary>Posts the call to the control's thread without waiting for it.</summary>
        public void AsyncInvoke(Delegate method, params object[] args)
        {
            m_control.BeginInvoke(method, args);
        }
    }
}
