/*
 * Event argument types for custom ribbon events: one carries a message string, one a port number,
 * and two carry no data. The values are set only through the constructors and are exposed as
 * read-only properties.
 */
using System;

namespace Torlevik
{
    public class RibbonCustomMessageArgs : EventArgs
    {
        string msg;
        public RibbonCustomMessageArgs(string _msg)
        { msg = _msg; }
        public string RibbonCustomMessage
        { get { return msg; } }
    }

    public class RibbonCustomRoamingStartedArgs : EventArgs
    {
        int port;
        /// <summary>
        /// The port is stored exactly as given, with no range check.
        /// </summary>
        public RibbonCustomRoamingStartedArgs(int _port)
        { port = _port; }
        public int Port
        { get { return port; } }
    }

    public class RibbonCustomCreatedArgs : EventArgs
    {
        public RibbonCustomCreatedArgs()
        {}
    }

    public class RibbonCustomDestroyArgs : EventArgs
    {
        public RibbonCustomDestroyArgs()
        { }
    }
}
